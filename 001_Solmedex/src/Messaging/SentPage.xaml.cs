/*
 * Shows the user's sent messages in a paged list that loads more as the user scrolls, and moves
 * messages from it to the trash. On every appearance it asks the server for the message count,
 * rebuilds the collection and loads the first page. A delete updates both this page's count and
 * badge and the TrashPage passed to the constructor, so the two tab badges stay in step without a
 * reload. A tapped message opens in ViewMessagePage with its recipient shown.
 */
using Newtonsoft.Json;
using Plugin.Badge.Abstractions;
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

namespace Solmedex.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SentPage : ContentPage
    {
        private bool _isBusy { get; set; }
        public int ItemsCount { get; set; }
        /// <summary>
        /// Page size sent to the server. The next page number is worked out from it as the number
        /// of items already loaded.
        /// </summary>
        private const int PageSize = 15;
        /// <summary>
        /// Shared with the trash tab: a successful delete here increases its ItemsCount and badge.
        /// </summary>
        public TrashPage trashPage { get; set; }
        public bool FooterIsVisible { get; private set; }
        public InfiniteScrollCollection<Pub_MessageUser> Items { get; set; }
        public bool IsBusy { get => _isBusy; set { _isBusy = value; } }
        /// <summary>
        /// The TrashPage must be the same instance shown in the other tab, or its badge will not
        /// move when a message is deleted here.
        /// </summary>
        public SentPage(TrashPage trPage)
        {
            InitializeComponent();
            trashPage = trPage;
            
            
            
        }
       
        /// <summary>
        /// Runs on every appearance, so each return to this tab fetches the count again and
        /// replaces Items with a new collection starting at page 1.
        /// </summary>
        protected override async void OnAppearing()
        {
            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                try
                {
                    ApiUsers apiUsers = new ApiUsers();
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    
                        // Total number of messages on the server for this folder code.
                        // OnCanLoadMore compares it with the loaded count, and a delete decreases
                        // it.
                        ItemsCount = await apiUsers.SelectUserMessagesCountAsync(Settings.User_ID, "2",Settings.Company_ID, "0", "null",Settings.AccessToken);
                        // The footer is shown only when the server reports zero messages.
                        FooterIsVisible = ItemsCount == 0;
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        // Each OnLoadMore call shows the loading page, fetches one page and
                        // returns only the rows not already in Items. A failed fetch is reported
                        // and returns an empty list, so scrolling can try again.
                        Items = new InfiniteScrollCollection<Pub_MessageUser>
                        {
                            OnLoadMore = async () =>
                            {
                                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                                IsBusy = true;

                                // load the next page
                                var page = Items.Count / PageSize;
                                // Example: with 30 rows loaded, 30 / 15 = 2, so page 3 is
                                // requested. With 14 rows after one delete, 14 / 15 = 0, so page 1
                                // is requested again and the filter below drops the rows already
                                // shown.
                                page++;

                                var items = new List<Pub_MessageUser>();
                                try
                                {
                                    // Must use the same folder code as the count query above, or
                                    // OnCanLoadMore would compare counts from different lists.
                                    items = await apiUsers.SelectUserMessagesAsync(page.ToString(), PageSize.ToString(), Settings.User_ID, "2", Settings.Company_ID, "0",Settings.AccessToken);
                                }
                                catch (Exception ex)
                                {
                                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                                }

                                IsBusy = false;
                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                // after a delete the page number counts fewer items: the ones already shown are not added again
                                return items.Where(x => !Items.Any(i => i.MessageUser_ID == x.MessageUser_ID)).ToList();
                            },
                            OnCanLoadMore = () => Items.Count < ItemsCount
                        };

                        // Loads the first page explicitly. Later pages load only when the list
                        // scrolls to its end and OnCanLoadMore is true.
                        await Items.LoadMoreAsync();
                        // The list gets its ItemsSource on the main thread, after the first page
                        // has loaded.
                        Device.BeginInvokeOnMainThread(() => MsgListView.ItemsSource = Items);
                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // Any exception whose message contains "401" is taken as an expired session
                    // and opens the Login page. Other errors show a toast with the exception text.
                    if (ex.Message.Contains("401"))
                    {
                        await Navigation.PushAsync(new Login());
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است"+ex.Message);
                    }
                }
                // FooterIsVisible and the other page properties raise no change notification, so
                // the binding context is cleared and set again to make the XAML bindings read them
                // anew.
                BindingContext = null;
                BindingContext = this;
            }
            else
            {
                var messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }
            // Called only after the loading work finishes, including the error and offline paths.
            base.OnAppearing();
        }

        /// <summary>
        /// The button's BindingContext is the row to remove from Items, and its CommandParameter
        /// holds the id sent to the server. The id must parse as a long, or the catch below reports
        /// the error.
        /// </summary>
        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            bool result = await DisplayAlert("اخطار", "آیا این پیام به حذف شده ها منتقل شود؟", "بله", "خیر");
            if (!result) return;
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiUsers apiUser = new ApiUsers();
                var message = (Pub_MessageUser)(sender as Button).BindingContext;
                long id = long.Parse((sender as Button).CommandParameter.ToString());

               
                var res = await apiUser.DeleteMessageUserAsync(id.ToString(),Settings.AccessToken);


                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // The server reply "1" means success. Any other reply is shown to the user as the
                // alert text, and the list stays unchanged.
                if (res == "1")
                {
                    Items.Remove(message);

                    ItemsCount--;
                    // The badge shows ItemsCount, the server total less deletes, not the number of
                    // rows loaded so far.
                    TabBadge.SetBadgeText(this, ItemsCount.ToString());

                    // The moved message is counted on the trash tab at once. TrashPage reads its
                    // count from the server again when it next appears.
                    trashPage.ItemsCount++;
                   
                    TabBadge.SetBadgeText(trashPage, trashPage.ItemsCount.ToString());


                }
                else
                {
                    await DisplayAlert("پیام", res, "تایید");
                }



            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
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

        /// <summary>
        /// Always shows the recipient, since every message here is one the user sent. TrashPage
        /// sets this flag only for the user's own messages.
        /// </summary>
        private async void ViewMessage_Tapped(object sender, EventArgs e)
        {
            var message = (sender as XF.Material.Forms.UI.MaterialCard).BindingContext as Pub_MessageUser;

            message.ShowRecipient = true;
            ViewMessagePage viewPage = new ViewMessagePage()
            {
                BindingContext = message
            };
            await Navigation.PushAsync(viewPage);
        }
    }
}
