/*
 * Shows the admin dashboard. On its first appearance it checks connectivity and, when online,
 * loads the default company through ApiBase and shows its name, with the loading overlay covering
 * the call. Its menu button only invokes the callback the host passed in. Its two tappable frames
 * push AllBranchReport or BranchListPage onto the current master-detail's Detail navigation stack.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Solmedex.Services;

namespace Solmedex.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdminMDPageDetail : ContentPage
    {
        #region fields
        /// <summary>
        /// Cleared before the connectivity check, so the company lookup runs at most once per
        /// instance, even when offline or failing, and not again after returning from pushed pages.
        /// </summary>
        private bool _firstAppearance = true;
        #endregion
        #region constructor
        public AdminMDPageDetail(System.Action onToggleRequest)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Connect the click of ImageButton and the method that opens the Master Detail Page.
            btnMenu.Clicked += (s, e) => onToggleRequest();
        }
        #endregion
        #region override page event
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;

                if (current == NetworkAccess.Internet)
                {
                    await GetCompanyInfo();
                }
                else
                {

                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }

            }
        }

        private async System.Threading.Tasks.Task GetCompanyInfo()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiBase api = new ApiBase();
                var company = await api.SelectDefaultCompanyAsync();
                // A null result throws here and lands in the catch, which also hides the overlay.
                lblCompanyName.Text = company.Company_Name;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
            }
        }
        #endregion
        #region buttons
        private async void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // Returns quietly when the app's main page is not a MasterDetailPage, so nothing is
            // pushed.
            var masterDetail = Application.Current.MainPage as MasterDetailPage;
            if (masterDetail == null)
                return;
            // Both frames share this handler, and the sender is compared by reference to tell them
            // apart.
            if ((sender as Frame) == btnAllBranch)
            {
                await masterDetail.Detail.Navigation.PushAsync(new AllBranchReport());
            }

            if ((sender as Frame) == btnOneBranch)
            {
                await masterDetail.Detail.Navigation.PushAsync(new BranchListPage());
            }
        }
        #endregion
    }
}
