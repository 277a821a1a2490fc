/*
 * Shows the detail and conversation of one request, whose Req_Request must be set as the page's
 * BindingContext before it appears. On the first appearance it loads that request's comments into
 * CommentListView. The cancel button sets the request's status to 4 on the server and mirrors that
 * locally. Posting a comment on a request in status 4 sets it back to 1, and a request in status 6
 * refuses new comments. After each local status change the BindingContext is reassigned through
 * null so bound views pick up the new value. Network work runs under the shared loading overlay
 * and errors go through IMessage. A "401" shows nothing, except during cancel, where it opens
 * Login.
 */
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Requests
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewRequestPage : ContentPage
    {
        /// <summary>
        /// Comments last fetched for the shown request. The list is refetched after each successful
        /// post.
        /// </summary>
        List<Req_RequestComment> commentList;
        /// <summary>
        /// True when the loaded comment list is empty. It is set each time the comments load.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        public Req_Request Request { get; set; }
        bool _firstAppearance = true;
        public ViewRequestPage()
        {
            InitializeComponent();
            // Clears the selection after every tap, so no item stays highlighted and the same item
            // can be tapped again.
            CommentListView.ItemTapped += (sender, e) =>
            {
                if (e.Item == null)
                    return;
                var listView = sender as ListView;
                if (listView != null)
                    listView.SelectedItem = null;
            };
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Comments load only on the first appearance. Later appearances keep the list that was
            // loaded last.
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    try
                    {
                        ApiUsers apiUsers = new ApiUsers();
                        DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                         // BindingContext must already be a Req_Request. Otherwise the as-cast
                         // yields null, the dereference throws, and the catch below hides the
                         // overlay and reports the error.
                         commentList = await apiUsers.SelectAllRequestCommentAsync((BindingContext as Req_Request).Request_ID.ToString(), Solmedex.Helpers.Settings.AccessToken);
                        FooterIsVisible = commentList.Count == 0;                        
                        CommentListView.ItemsSource = commentList;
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

        /// <summary>
        /// Asks for confirmation first. Answering no leaves everything unchanged.
        /// </summary>
        private async void BtnCancel_Clicked(object sender, EventArgs e)
        {

            var result = await DisplayAlert("اخطار", "پس از لغو در خواست چنانچه مایل بودید مجدد این درخواست فعال شود در بخش گفتگوی این درخواست پیامی ارسال نمایید. آیا این درخواست لغو شود؟", "بله", "خیر");
            if (result)
            {
                try
                {

                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    var apiUser = new Solmedex.Services.ApiUsers();
                    // The request ID comes from the button's CommandParameter rather than from
                    // BindingContext, and it must be numeric text for long.Parse.
                    long id = long.Parse((sender as Button).CommandParameter.ToString());
                    var res = await apiUser.SetRequestStatusAsync(id.ToString(), "4", Solmedex.Helpers.Settings.AccessToken);
                    // The overlay is hidden before either outcome's alert is shown.
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    if (res.IsSuccessStatusCode)
                    {

                        // The local status changes only after the server accepts the change. The
                        // null-then-request reassignment makes bindings on the status re-evaluate.
                        Req_Request request = BindingContext as Req_Request;
                        request.Request_RequestStatus_Ref = 4;
                        BindingContext = null;
                        BindingContext = request;
                        await DisplayAlert("پیام", "این درخواست شما لغو شد", "تایید");
                    }
                    else
                    {
                        await DisplayAlert("پیام", "متاسفانه لغو درخواست انجام نشد", "تایید");
                    }
                }
                catch (Exception ex)
                {

                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // Unlike the other handlers, a "401" here pushes the Login page instead of
                    // staying silent.
                    if (ex.Message.Contains("401"))
                    {
                        await Navigation.PushAsync(new Login());
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                    }
                }

            }
        }

        private async void BtnComment_Clicked(object sender, EventArgs e)
        {
            // Status 6 refuses comments before the text is checked. An empty comment then returns
            // silently, with no alert.
            if ((BindingContext as Req_Request).Request_RequestStatus_Ref == 6)
            {
                await DisplayAlert("خطا", "درخواست شما رد شده است و ثبت گفتگو امکانپذیر نمی باشد", "تایید");
                return;
            }
            if (string.IsNullOrEmpty(entComment.Text))
                return;
            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                try
                {
                    ApiUsers apiUsers = new ApiUsers();
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    // The comment is linked to the request by its ID, with a null user reference
                    // and an empty file field.
                    Req_RequestComment comment = new Req_RequestComment()
                    {
                        RequestComment_Request_Ref =(BindingContext as Req_Request).Request_ID,
                        RequestComment_User_Ref = null,
                        RequestComment_Body = entComment.Text,
                        RequestComment_Date = DateTime.Now,
                        RequestComment_File = ""
                    };
                    var response = await apiUsers.InsertRequestCommentAsync(comment, Solmedex.Helpers.Settings.AccessToken);
                    if (response.IsSuccessStatusCode)
                    {
                        string msg = "پیام شما ثبت شد";
                        // Reactivation is attempted only after the comment has been stored. If
                        // this status call fails, the comment stays posted, the message lacks the
                        // reactivation suffix and the local status remains 4.
                        if ((BindingContext as Req_Request).Request_RequestStatus_Ref == 4)
                        {
                            var res = await apiUsers.SetRequestStatusAsync((BindingContext as Req_Request).Request_ID.ToString(), "1", Solmedex.Helpers.Settings.AccessToken);
                            if (res.IsSuccessStatusCode)
                            {
                                msg += " و این درخواست مجدد فعال شد";
                                Req_Request request = BindingContext as Req_Request;
                                request.Request_RequestStatus_Ref = 1;
                                BindingContext = null;
                                BindingContext = request;
                            }
                        }
                        // The comment list is refetched from the server rather than appended to
                        // locally, and the entry is cleared only after that refetch succeeds.
                        commentList = await apiUsers.SelectAllRequestCommentAsync((BindingContext as Req_Request).Request_ID.ToString(), Solmedex.Helpers.Settings.AccessToken);
                        FooterIsVisible = commentList.Count == 0;
                        CommentListView.ItemsSource = commentList;
                        entComment.Text = "";
                        // Success is reported with a toast rather than an alert. The overlay is
                        // hidden by the HideLoadingPage call after the if/else.
                        DependencyService.Get<IMessage>().LongTime(msg);
                    }
                    else
                    {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        await DisplayAlert("خطا", "متاسفانه پیام شما ارسال نشد", "تایید");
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
