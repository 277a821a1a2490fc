/*
 * Code-behind for a page whose button asks the server to send a password. It first checks that
 * EntryNCode has text and that the device has internet, then calls ApiUsers.SendPasswordAsync
 * while a loading page is shown. On success it shows a confirmation and pops back to the previous
 * page; otherwise it shows the server's message or a fallback.
 */
using System;
using Solmedex.Helpers;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Solmedex
{
    public partial class SendPassPage : ContentPage
    {
        public SendPassPage()
        {
            InitializeComponent();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(EntryNCode.Text))
            {
                DependencyService.Get<IMessage>().ShortTime("کد ملی را وارد نمایید");
                return;
            }
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                DependencyService.Get<IMessage>().ShortTime("اینترنت شما قطع است");
                return;
            }

            string nCode = GlobalFunctions.PersianArabicNumberToEnglish(EntryNCode.Text).Trim();
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiUsers apiUsers = new ApiUsers();
                var response = await apiUsers.SendPasswordAsync(nCode);
                // Strips every backslash and any quotes at either end, so a JSON string body such
                // as "Not found" (quotes included) becomes Not found for the alert.
                string msg = (await response.Content.ReadAsStringAsync()).Replace("\\", "").Trim('"');
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (response.IsSuccessStatusCode)
                {
                    await DisplayAlert("پیام", "رمز عبور برای شما ارسال شد", "تایید");
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert("خطا", string.IsNullOrEmpty(msg) ? "ارسال رمز عبور انجام نشد" : msg, "تایید");
                }
            }
            catch (Exception ex)
            {
                // The exception can come after ShowLoadingPage, so the page is hidden here as
                // well; ex.Message is appended directly after the fixed text.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }
        }
    }
}
