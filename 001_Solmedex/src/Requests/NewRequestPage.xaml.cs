/*
 * Lets the user compose a new request of a type picked from a list. On the first appearance, and
 * only when online, it turns Settings.RoleKind into three role flags, fetches the matching request
 * types with a final argument of 0 and binds them to pickerType. Button_Clicked requires a picked
 * type and a body. It builds a Req_Request from the entries, the picked type and the stored branch
 * and customer IDs, posts it and pops the page on success. Network work runs under the shared
 * loading overlay, and failures are reported through IMessage, except exceptions whose message
 * contains "401", which show nothing.
 */
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Requests
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewRequestPage : ContentPage
    {
        /// <summary>
        /// Loads the types only on the first appearance, so the picker keeps its items and
        /// selection when the page reappears.
        /// </summary>
        bool _firstAppearance = true;
        public NewRequestPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    // At most one flag is 1: RoleKind "1", "2" or "3" sets the student, teacher or
                    // personel flag. For example, "2" gives 0, 1, 0, and any other value leaves
                    // all three at 0.
                    byte student = Convert.ToByte(Solmedex.Helpers.Settings.RoleKind == "1" ? 1 : 0);
                    byte teacher = Convert.ToByte(Solmedex.Helpers.Settings.RoleKind == "2" ? 1 : 0);
                    byte personel = Convert.ToByte(Solmedex.Helpers.Settings.RoleKind == "3" ? 1 : 0);
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    try
                    {
                        ApiUsers apiUsers = new ApiUsers();
                        DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                        // The final argument is 0 here. The idea page instead passes 1 with all
                        // flags at 0.
                        var typeList = await apiUsers.SelectAllRequestTypeAsync(Helpers.Settings.Company_ID,student,teacher,personel,0,Helpers.Settings.AccessToken);
                        // The picker holds the Req_RequestType objects themselves, and
                        // Button_Clicked reads one back through SelectedItem.
                        pickerType.ItemsSource = typeList;
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    }
                    catch (Exception ex)
                    {
                        // The overlay is hidden here as well, because the HideLoadingPage call
                        // inside the try is skipped when the fetch throws.
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        if (ex.Message.Contains("401"))
                        {
                        }
                        else
                        {
                            DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                        }
                    }
                }
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        /// <summary>
        /// Back button: pops this page off the navigation stack.
        /// </summary>
        async void Handle_Clicked_1(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// The type is checked first, then the body. The subject is not required and is sent as
        /// whatever the entry holds, possibly null or empty.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        {
            if (pickerType.SelectedItem == null)
            {
                await DisplayAlert("خطا", "نوع درخواست را انتخاب نمایید", "تایید");
                return;
            }
            if (string.IsNullOrEmpty(entBody.Text))
            {
                await DisplayAlert("خطا", "شرح درخواست را وارد نمایید", "تایید");
                return;
            }
            // Connectivity is checked only after validation, so field errors are reported even
            // when offline.
            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                try
                {
                    ApiUsers apiUsers = new ApiUsers();
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    // SelectedItem was checked for null above, and the picker's items are
                    // Req_RequestType, so the as-cast yields the picked type. Request_ID 0 lets
                    // the server assign the ID, and status and priority start at 1. The two
                    // long.Parse calls throw into the catch if the stored IDs are not numeric.
                    Req_Request request = new Req_Request
                    {
                        Request_ID = 0,
                        Request_Body = entBody.Text,
                        Request_Branch_Ref = long.Parse(Solmedex.Helpers.Settings.Branch_ID),
                        Request_Date = DateTime.Now,
                        Request_Subject = entSubject.Text,
                        Request_Customer_Ref = long.Parse(Solmedex.Helpers.Settings.Customer_ID),
                        Request_RequestType_Ref = (pickerType.SelectedItem as Req_RequestType).RequestType_ID,
                        Request_RequestStatus_Ref = 1,
                        Request_Priority = 1
                    };
                    var resMessage = await apiUsers.InsertRequestAsync(request, Solmedex.Helpers.Settings.AccessToken);
                    // On success the overlay is hidden, the user dismisses the confirmation, and
                    // only then does the page return to the previous one. On a non-success status
                    // code the page stays open so the user can retry.
                    if (resMessage.IsSuccessStatusCode)
                    {
                        string reqID = resMessage.Content.ReadAsStringAsync().Result;
                        reqID = reqID.Replace("\\", "").Trim('"');
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        await DisplayAlert("پیام", "درخواست شما با موفقیت ثبت شد", "تایید");
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        await DisplayAlert("پیام", "متاسفانه درخواست شما ثبت نشد", "تایید");
                    }
                    
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // A "401" failure is swallowed without a message. Any other exception is shown
                    // with its text.
                    if (ex.Message.Contains("401"))
                    {
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                    }
                }
            }
            else
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }
        }

    }
}
