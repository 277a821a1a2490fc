/*
 * Shows the customer's requests as an infinitely scrolling, paged list. Each time the page appears
 * online, it asks the server for the total count and builds a fresh InfiniteScrollCollection. Its
 * OnLoadMore fetches the next page of PageSize items, and its OnCanLoadMore stops once the loaded
 * count reaches that total. The first page is then loaded and bound to RequestListView. Tapping a
 * card opens ViewRequestPage with that request as its binding context, and the new-message button
 * pushes NewRequestPage.
 */
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

namespace Solmedex.Requests
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestListPage : ContentPage
    {
        private bool _isBusy { get; set; }
        public bool FooterIsVisible { get; private set; }
        /// <summary>
        /// Number of requests fetched per call. The next page number is also computed from the
        /// loaded count and this size.
        /// </summary>
        private const int PageSize = 15;
        public int UnReadCount { get; set; } = 0;
        public int ReadCount { get; set; } = 0;
        public int CountValue { get; set; }
        /// <summary>
        /// Total number of requests reported by the server, which OnCanLoadMore compares against
        /// the loaded count.
        /// </summary>
        public int ItemsCount { get; set; } = 0;
        public InfiniteScrollCollection<Req_Request> Items { get; set; }
        /// <summary>
        /// A plain property over _isBusy that raises no change notification. OnLoadMore sets it to
        /// true before each page fetch and back to false afterwards.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
            }
        }

        public RequestListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// There is no first-appearance flag here, so the count and first page are fetched again
        /// every time the page appears, for example after returning from NewRequestPage.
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
                    long customerId = long.Parse(Solmedex.Helpers.Settings.Customer_ID);
                    // userId 0 is passed to both the count call and every page call.
                    long userId = 0;
                    ItemsCount = await apiUsers.SelectAllRequestCountAsync(Helpers.Settings.Branch_ID, customerId, userId, Helpers.Settings.AccessToken);
                    // The footer is shown only when the server reports no requests at all.
                    FooterIsVisible = ItemsCount == 0;
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // A new collection is built on each appearance, which discards the previously
                    // loaded pages.
                    Items = new InfiniteScrollCollection<Req_Request>
                    {
                        OnLoadMore = async () =>
                        {
                            DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                            IsBusy = true;
                            // Page numbers are 1-based and derived from the loaded count. For
                            // example, 0 items gives page 1 and 15 gives page 2, while 20 also
                            // gives page 2, because 20 / 15 is 1.
                            int page = Items.Count / PageSize;

                            page++;
                            var items = new List<Req_Request>();
                            try
                            {
                                // If the fetch fails, the error is shown and the empty list is
                                // returned, so nothing is appended and the overlay is still hidden
                                // below.
                                items = await apiUsers.SelectAllRequestAsync(page.ToString(), PageSize.ToString(), Helpers.Settings.Branch_ID, customerId, userId, Helpers.Settings.AccessToken);
                            }
                            catch (Exception ex)
                            {
                                DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                            }

                            IsBusy = false;
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                            return items;
                        },
                        OnCanLoadMore = () =>
                        {
                            // Loading continues while fewer items are held than the server total.
                            // With ItemsCount 0 this is false from the start.
                            return Items.Count < ItemsCount;
                        }
                    };

                    await Items.LoadMoreAsync();
                    // ItemsSource is set on the main thread, after the first page has been loaded.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        RequestListView.ItemsSource = Items;
                    });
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
                // Resetting BindingContext through null makes every binding re-read this page's
                // properties, including FooterIsVisible, which raises no change notification.
                BindingContext = null;
                BindingContext = this;
            }
            else
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }
            // Unlike the other request pages, this one calls base.OnAppearing last, after the
            // loading work.
            base.OnAppearing();

        }

        /// <summary>
        /// The sender is the MaterialCard from the item template, and its BindingContext is the
        /// tapped Req_Request. That request becomes the detail page's BindingContext before the
        /// detail page's OnAppearing reads it.
        /// </summary>
        async void ViewMessage_Tapped(object sender, EventArgs e)
        {
            ViewRequestPage viewPage = new ViewRequestPage
            {
                BindingContext = (((XF.Material.Forms.UI.MaterialCard)sender).BindingContext as Req_Request)
            };

            await Navigation.PushAsync(viewPage);
        }

        private async void btnNewMsg_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NewRequestPage());
        }
    }
}
