/*
 * Modal picker that lets the user choose a customer of one branch and returns the choice to the
 * caller as an awaited result. Show pushes the page modally on the navigation passed to the
 * constructor and returns a task completed through a TaskCompletionSource. Tapping a list item
 * gives that customer, while Cancel or the back button gives the customer passed in at
 * construction. On first appearance it loads the branch's customers with an empty keyword, and the
 * search button reloads them filtered by the typed keyword.
 */
using Solmedex.CustomRenders;
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using INavigation = Xamarin.Forms.INavigation;

namespace Solmedex.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCustomerPage : ContentPage
    {
        /// <summary>
        /// Navigation that Show pushes onto and that the handlers pop from, so both act on the same
        /// modal stack.
        /// </summary>
        private INavigation navi;
        public bool FooterIsVisible { get; private set; }
        private long Branch_ID { get; set; }
        private BranchCustomer Customer { get; set; }
        /// <summary>
        /// Null until Show runs; every completion path uses ?., so a page displayed without Show
        /// completes nothing.
        /// </summary>
        private TaskCompletionSource<BranchCustomer> _tcs = null;
        private bool _firstAppearance = true;
        public SelectCustomerPage(long branchId,INavigation navpage, BranchCustomer customer)
        {
            InitializeComponent();
            navi = navpage;
            Branch_ID = branchId;
            Customer = customer;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current != NetworkAccess.Internet)
                {                    
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                    return;
                }
                else
                {
                    await GetPersonel("");
                }
            }
        }

        private async void ListView_Tapped(object sender, ItemTappedEventArgs e)
        {
            // Pops the modal first, so the awaiting caller resumes after the picker has left the
            // stack.
            await navi.PopModalAsync();
            BranchCustomer Selected = e.Item as BranchCustomer;
            _tcs?.SetResult(Selected);
        }

        private async Task GetPersonel(string keyword)
        {
            try
            {
                // Reset before loading so a failed search does not leave the empty-list footer
                // flag from an earlier result.
                FooterIsVisible = false;
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiAdmin apiAdmin = new ApiAdmin();
                
                var customers = await apiAdmin.SelectAllBranchCustomerAsync(Settings.Company_ID, Branch_ID.ToString(), keyword, Settings.AccessToken);
                // True only when the search returned no customers.
                FooterIsVisible = customers.Count == 0;
                PersonelListView.ItemsSource = customers;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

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
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است"); 
                }
            }
        }

        private async void BtnCancel_Clicked(object sender, EventArgs e)
        {
            await navi.PopModalAsync();
            // Cancel returns the customer given at construction, so the caller keeps its previous
            // choice.
            _tcs?.SetResult(Customer);

        }

        protected override bool OnBackButtonPressed()
        {
            // TrySetResult does nothing if the task is already completed, whereas SetResult would
            // throw.
            _tcs?.TrySetResult(Customer);
            return base.OnBackButtonPressed();
        }

        public async Task<BranchCustomer> Show()
        {
            _tcs = new TaskCompletionSource<Model.Views.BranchCustomer>();
            await navi.PushModalAsync(this);
            return await _tcs.Task;
        }

        private async void BtnSearch_Click(object sender, EventArgs args)
        {
            var current = Connectivity.NetworkAccess;
            if (current != NetworkAccess.Internet)
            {                
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
                return;
            }
            else
            {
                // The typed keyword filters the branch's customers; an empty keyword is what the
                // first load sends.
                await GetPersonel(entKeyword.Text);
            }
        }
    }
}
