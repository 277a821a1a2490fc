/*
 * Lets the user submit an idea as a request. On the first appearance, and only when online, it
 * fetches the request types with all three role flags at zero and a final argument of 1, and keeps
 * the first type's ID in TypeID. Button_Clicked checks the subject and body, builds a Req_Request
 * from the entries, that TypeID and the stored branch and customer IDs, and posts it. On success
 * the page pops itself. Both network paths run under the shared loading overlay and report
 * failures through IMessage, but an exception whose message contains "401" shows nothing.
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
    public partial class NewIdeaPage : ContentPage
    {
        /// <summary>
        /// Makes OnAppearing fetch the type only once per page instance, even when the page
        /// reappears after a pushed page is popped.
        /// </summary>
        bool _firstAppearance = true;
        /// <summary>
        /// Request type sent with every submission. It stays 0 until the lookup in OnAppearing
        /// succeeds, so a submit before that, or after a failed lookup, posts type 0.
        /// </summary>
        long TypeID = 0;
        public NewIdeaPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is async void because it overrides a framework callback. Exceptions from the API
        /// call are caught inside, so none escape to the caller.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                // The flag is cleared before the connectivity check, so an offline first visit is
                // not retried on later appearances.
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    // All three flags are zero here, while the request page derives them from the
                    // user's role. Together with the final argument 1 they select the type list
                    // used for ideas.
                    byte student = 0;
                    byte teacher = 0;
                    byte personel = 0;
                    // InitLoadingPage hands the service the overlay page, so it must run before
                    // ShowLoadingPage.
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    try
                    {
                        ApiUsers apiUsers = new ApiUsers();
                        DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                        var typeList = await apiUsers.SelectAllRequestTypeAsync(Helpers.Settings.Company_ID,student,teacher,personel,1, Helpers.Settings.AccessToken);
                        // Only the first returned type is used. An empty list makes the indexer
                        // throw, and the catch below hides the overlay and reports the error.
                        TypeID = typeList[0].RequestType_ID;
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    }
                    catch (Exception ex)
                    {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        // An exception whose message contains "401" is swallowed without a
                        // message. Any other exception is shown with its text appended.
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

        async void Button_Clicked(object sender, EventArgs e)
        {
            // Both fields are checked before any network work. The first empty one shows an alert
            // and stops, so a missing subject is reported before a missing body.
            if (string.IsNullOrEmpty(entSubject.Text))
            {
                await DisplayAlert("خطا", "لطفا موضوع را وارد نمایید", "تایید");
                return;
            }
            if (string.IsNullOrEmpty(entBody.Text))
            {
                await DisplayAlert("خطا", "لطفا نظر خود را وارد نمایید", "تایید");
                return;
            }
            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                try
                {
                    ApiUsers apiUsers = new ApiUsers();
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    Req_Request request = new Req_Request();
                    // Request_ID 0 leaves ID assignment to the server. Status and priority are
                    // both fixed at 1 for a new submission.
                    request.Request_ID = 0;
                    request.Request_Body = entBody.Text;
                    // Branch_ID and Customer_ID are stored as strings in settings. long.Parse
                    // throws on a missing or non-numeric value, and the catch block reports it.
                    request.Request_Branch_Ref = long.Parse(Solmedex.Helpers.Settings.Branch_ID);
                    request.Request_Date = DateTime.Now;
                    request.Request_Subject = entSubject.Text;
                    request.Request_Customer_Ref = long.Parse(Solmedex.Helpers.Settings.Customer_ID);
                    request.Request_RequestType_Ref = TypeID;
                    request.Request_RequestStatus_Ref = 1;
                    request.Request_Priority = 1;
                    var resMessage = await apiUsers.InsertRequestAsync(request, Solmedex.Helpers.Settings.AccessToken);
                    if (resMessage.IsSuccessStatusCode)
                    {
                        string reqID = resMessage.Content.ReadAsStringAsync().Result;
                        reqID = reqID.Replace("\\", "").Trim('"');
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        // On success the overlay is hidden before the alert, and the page is
                        // popped only after the user dismisses it.
                        await DisplayAlert("پیام", "با سپاس٬ نظر شما با موفقیت ثبت شد", "تایید");
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        // On a non-success status code the page stays open with the user's text
                        // intact, so the user can resubmit.
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        await DisplayAlert("پیام", "متاسفانه نظر شما ثبت نشد", "تایید");
                    }

                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                }
                catch (Exception ex)
                {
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
}
