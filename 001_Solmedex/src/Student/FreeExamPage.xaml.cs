/*
 * Registers the user for the FreeExams object that is this page's BindingContext, once the user
 * confirms. It calls RegisterExamAsync with the exam id and type "exam", and on success reads the
 * new registration id from the response body. For a priced exam it offers a choice between paying
 * on CreditPaymentPage and viewing FreeExamDtlPage. For a free exam it shows a notice and opens
 * FreeExamDtlPage. On a failed response, the server's body is shown as the message.
 * Handle_Clicked_1 just pops back.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Solmedex.Model.Views;
using Solmedex.Services;
using Solmedex.Helpers;

namespace Solmedex.Student
{
    public partial class FreeExamPage : ContentPage
    {
        public FreeExamPage()
        {
            InitializeComponent();
        }

        async void Handle_Clicked(object sender, System.EventArgs e)
        {
            // DisplayAlert returns true only for the first button, so any other choice returns
            // before any request is sent.
            bool result = await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر");
            if (!result) return;

            try
            {
                // If BindingContext is not a FreeExams, `as` yields null and reading FreeExam_ID
                // throws into the catch, which hides the loader and shows a toast.
                var examModel = this.BindingContext as FreeExams;
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var apiStudent = new Solmedex.Services.ApiStudent();
                var response = await apiStudent.RegisterExamAsync(Settings.Customer_ID, Settings.Branch_ID, examModel.FreeExam_ID.ToString(), "exam", Settings.AccessToken);
                // The loader is hidden here, before either branch shows a dialog or navigates.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (response.IsSuccessStatusCode)
                {
                    // The body arrives as a quoted JSON string. For example, "\"57\"" becomes 57
                    // once backslashes are removed and the surrounding quotes are trimmed.
                    var retID = response.Content.ReadAsStringAsync().Result;
                    retID = retID.Replace(@"\", "").Trim(new Char[]{'"'});
                    // Only a price above zero leads to the payment prompt; zero goes to the free
                    // branch.
                    if (examModel.FreeExam_Price > 0)
                    {
                        bool ret = await DisplayAlert("پیام", " ثبت نام شما بصورت موقت و تایید نشده ثبت شد. جهت تایید خودکار حداقل شهریه را پرداخت نمایید", "پرداخت", "تایید");
                        if (ret)
                        {
                            // The same returned id serves as the payment target here and as the
                            // feId of FreeExamDtlPage in the other branches.
                            await Navigation.PushAsync(new CreditPaymentPage(retID, "exam"));
                        }
                        else
                        {
                            await Navigation.PushAsync(new FreeExamDtlPage(retID));
                        }
                    }
                    else
                    {
                        await DisplayAlert("", "ثبت نام آزمون شما بصورت موقت ثبت شد و منتظر تایید می باشد", "تایید");
                        await Navigation.PushAsync(new FreeExamDtlPage(retID));
                    } 

                }
                else
                {
                    // The error body is unquoted the same way, so the message shows without JSON
                    // quotes.
                    var msg = response.Content.ReadAsStringAsync().Result;
                    msg = msg.Replace(@"\", "").Trim(new Char[] { '"' });
                    await DisplayAlert("پیام", msg, "تایید");
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }
        }

        async void Handle_Clicked_1(object sender, System.EventArgs e)
        {
            await Navigation.PopAsync().ConfigureAwait(false);
        }
    }
}
