/*
 * Shows the signed-in user's inbox as a list that loads one page of messages at a time from the
 * ApiUsers service. Each time the page appears, it asks for the unread and read counts and adds
 * them into ItemsCount. It then builds an InfiniteScrollCollection that keeps asking for the next
 * page until as many items are loaded as that total. Deleting a message removes it from the list,
 * lowers ItemsCount and raises the count and badge on the TrashPage passed to the constructor. A
 * failure whose message contains "401" sends the user to the Login page, and any other failure
 * shows a long toast.
 */
using Plugin.Badge.Abstractions;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI;

namespace Solmedex.Messaging
{

   public partial class InboxPage : ContentPage
    {
        /// <summary>
        /// Sent to the API as the page length, and also the divisor that turns the number of loaded
        /// items into the next page number.
        /// </summary>
        private const int PageSize = 15;
        /// <summary>
        /// Refreshed in OnAppearing and after each delete; the inbox tab badge shows this number,
        /// not the total.
        /// </summary>
        public int UnReadCount { get; set; } = 0;
        public int ReadCount { get; set; } = 0;
        /// <summary>
        /// Total of unread plus read when the page appears; OnCanLoadMore stops paging once
        /// Items.Count reaches it, and each successful delete lowers it by one.
        /// </summary>
        public int ItemsCount { get; set; } = 0;
        private bool _isBusy { get; set; }
        /// <summary>
        /// True only when the server reports zero messages; it raises no change notification, so
        /// the BindingContext reset in OnAppearing is what makes bindings read it.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        public int CountValue { get; set; }
        /// <summary>
        /// Shared with the trash tab so a delete here can raise its ItemsCount and badge without
        /// reloading that page.
        /// </summary>
        public TrashPage trashPage { get; set; }
        public InboxPage(TrashPage trPage)
        {
           
            InitializeComponent();
            trashPage = trPage;
        }
      
        public InfiniteScrollCollection<Pub_MessageUser> Items { get; set; }

        /// <summary>
        /// Only stores the flag in _isBusy; setting it raises no change notification.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
            }
        }
        /// <summary>
        /// Runs on every appearance, so the counts and the whole collection are rebuilt each time
        /// the user comes back to this tab.
        /// </summary>
        protected async override void OnAppearing()
        {
           
            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                // The loading page must be initialised before ShowLoadingPage and HideLoadingPage
                // are used on it.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                try
                {
                    ApiUsers apiUsers = new ApiUsers();
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    // The two calls differ only in the last argument, "0" for unread and "1" for
                    // read; for example, 3 unread and 12 read give ItemsCount 15.
                    UnReadCount = await apiUsers.SelectUserMessagesCountAsync(Settings.User_ID, "1", Settings.Company_ID, "0", "0", Settings.AccessToken);
                    ReadCount = await apiUsers.SelectUserMessagesCountAsync(Settings.User_ID, "1", Settings.Company_ID, "0", "1", Settings.AccessToken);
                    ItemsCount = UnReadCount + ReadCount;
                    FooterIsVisible = ItemsCount == 0;
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    Items = new InfiniteScrollCollection<Pub_MessageUser>
                    {
                        OnLoadMore = async () =>
                        {
                            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                            IsBusy = true;
                            // Next page is Items.Count / PageSize + 1: 0 items gives page 1 and 15
                            // gives page 2, but after one delete 14 items gives page 1 again,
                            // which the duplicate filter below handles.
                            var page = Items.Count / PageSize;
                            page += 1;
                            var items = new List<Pub_MessageUser>();
                            try
                            {
                                // If this call throws, items stays the empty list, so this load
                                // adds nothing and a later scroll can try again.
                                items = await apiUsers.SelectUserMessagesAsync(page.ToString(), PageSize.ToString(), Settings.User_ID, "1", Settings.Company_ID, "0", Settings.AccessToken);
                            }
                            catch (System.Exception ex)
                            {
                                DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                            }
                            IsBusy = false;
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                            // after a delete the page number counts fewer items: the ones already shown are not added again
                            return items.Where(x => !Items.Any(i => i.MessageUser_ID == x.MessageUser_ID)).ToList();
                        },
                        OnCanLoadMore = () =>
                        {
                            // Compares the loaded count with the server total, so an empty inbox
                            // (ItemsCount 0) never asks for a page.
                            return Items.Count < ItemsCount;
                        }
                    };
                    // Loads the first page before the list is bound, so the list is filled when it
                    // first appears.
                    await Items.LoadMoreAsync();
                    // ItemsSource is set on the main thread because this code continues after
                    // awaits.
                    Device.BeginInvokeOnMainThread(() =>
                      {
                    MsgListView.ItemsSource = Items;
                      });
                   
                  
                }
                catch (System.Exception ex)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // An authorisation failure is detected only by "401" appearing in the
                    // exception text.
                    if (ex.Message.Contains("401"))
                    {
                        await Navigation.PushAsync(new Login());
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                    }
                }
                // Setting the context to null and back makes every binding read the page's plain
                // properties again, FooterIsVisible among them.
                BindingContext = null;
                BindingContext = this;
            }
            else
            {
                // Without internet nothing is loaded; the list keeps whatever it held before.
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }
            base.OnAppearing();
        }
        /// <summary>
        /// Deletes the message behind the tapped button after the user confirms, then updates local
        /// counts and both tab badges.
        /// </summary>
        private async void btnDelete_Clicked(object sender, System.EventArgs e)
        {
            bool result = await DisplayAlert("اخطار", "آیا این پیام به حذف شده ها منتقل شود؟", "بله", "خیر");
            if (result == false) return;
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiUsers apiUser = new ApiUsers();
                // The message object comes from the button's BindingContext and the server id from
                // its CommandParameter; a non-numeric parameter makes long.Parse throw, which the
                // catch below reports.
                Pub_MessageUser message = (Pub_MessageUser)(sender as Button).BindingContext;
                long id = long.Parse((sender as Button).CommandParameter.ToString());
                string res = await apiUser.DeleteMessageUserAsync(id.ToString(), Settings.AccessToken);
                // The unread count is fetched again before the result is checked, so the badge
                // shows the server's number rather than a guess.
                UnReadCount = await apiUser.SelectUserMessagesCountAsync(Settings.User_ID, "1", Settings.Company_ID, "0", "0", Settings.AccessToken);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // Only the reply "1" counts as success; any other reply is shown to the user as it
                // is.
                if (res == "1")
                {
                    Items.Remove(message);
                    // Keeps ItemsCount in step with the removed row so OnCanLoadMore still
                    // compares like with like.
                    ItemsCount -= 1;
                    TabBadge.SetBadgeText(this, UnReadCount.ToString());
                    // The trash total is raised locally by one, with no server call.
                    trashPage.ItemsCount += 1;
                    TabBadge.SetBadgeText(trashPage, trashPage.ItemsCount.ToString());
                }
                else
                {
                    await DisplayAlert("پیام", res, "تایید");
                }
            }
            catch (System.Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401")) { await Navigation.PushAsync(new Login()); }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }
        private async void ViewMessage_Tapped(object sender, System.EventArgs e)
        {
            // The detail page gets the tapped card's message as its BindingContext.
            ViewMessagePage viewPage = new ViewMessagePage() { BindingContext = (sender as MaterialCard).BindingContext as Pub_MessageUser };

            await Navigation.PushAsync(viewPage);
        }

        private async void btnNewMsg_Clicked(object sender, System.EventArgs e)
        {
           
            await Navigation.PushAsync(new NewMessagePage());
        }
    }
}
