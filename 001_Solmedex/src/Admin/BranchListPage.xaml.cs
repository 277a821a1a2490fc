/*
 * Lists the branches available to the signed-in user and opens a report page for a tapped branch.
 * On first appearance it checks network access, then loads the branch list from the API behind a
 * loading overlay. It binds the list to the list view and shows the footer when the list is empty.
 * On failure it hides the overlay, then sends the user to the login page if the error message
 * contains 401, or shows a short message otherwise.
 */
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Solmedex.Model;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http;

namespace Solmedex.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BranchListPage : ContentPage
    {
        /// <summary>
        /// True when the fetched list is empty; bindings pick it up only when GetAllBranch resets
        /// the binding context.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        /// <summary>
        /// Limits loading to the first OnAppearing, so coming back from a pushed report page does
        /// not fetch again.
        /// </summary>
        private bool _firstAppearance = true;
        public BranchListPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current != NetworkAccess.Internet)
                {                        
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
                else
                {
                    await GetAllBranch();
                }
            }
            base.OnAppearing();
        }

        private async Task GetAllBranch()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var apiUser = new ApiUsers();
                var blist = await apiUser.SelectUserBranchListAsync(Settings.Username, Settings.AccessToken);
                BranchListView.ItemsSource = blist;
                FooterIsVisible = blist.Count == 0;
                // Clearing and then reassigning the binding context makes bindings re-read
                // FooterIsVisible, which raises no change notification.
                this.BindingContext = null;
                this.BindingContext = this;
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
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tapped Frame's binding context is the branch row; the report page reads Branch
            // in its first OnAppearing, so it is set before the push.
            var branch = (sender as Frame).BindingContext as Pub_Branch;
            branch.StudentCount = 10;
            
            BranchReportPage reportPage = new BranchReportPage
            { Branch = branch}; 
            await Navigation.PushAsync(reportPage);
        }
    }
}
