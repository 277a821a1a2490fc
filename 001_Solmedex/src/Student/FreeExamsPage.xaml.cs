/*
 * Lists all of the user's exam registrations and opens one when its Frame is tapped. On first
 * appearance, and only when online, GetFreeExams calls SelectAllFreeExamDetailsAsync with the
 * stored customer, branch and token plus two literal "0" arguments. It binds the result to
 * ExamsListView and sets the empty-list footer. Handle_Tapped reads the registration id from a
 * label inside the tapped Frame and pushes FreeExamDtlTab for that id, which builds the details
 * and scores tabs.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using Solmedex.Helpers;

namespace Solmedex.Student
{
	public partial class FreeExamsPage : ContentPage
	{

        private bool _firstAppearance = true;

        public FreeExamsPage()
		{
			InitializeComponent();
            // Binding to this early lets the footer binding resolve before the data arrives; after
            // the load, the context is reset to refresh it.
            BindingContext = this;
		}

        public bool FooterIsVisible { get; private set; }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    await GetFreeExams();
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        private async Task GetFreeExams()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var apiStudent = new Solmedex.Services.ApiStudent();
                var registrations = await apiStudent.SelectAllFreeExamDetailsAsync(Settings.Customer_ID, Settings.Branch_ID, "0", "0", Settings.AccessToken);
                ExamsListView.ItemsSource = registrations;
                // The footer shows only when the user has no registrations: 0 rows gives true.
                FooterIsVisible = registrations.Count == 0;

                // Clearing and resetting BindingContext makes the view re-read FooterIsVisible,
                // which raises no change notification.
                BindingContext = null;
                BindingContext = this;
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
                    // Unlike the 401 case, any other failure shows a generic toast with no
                    // exception text.
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        async void Handle_Tapped(object sender, System.EventArgs e)
        {
            // The id is read from the label's displayed Text, so the label lblFreeExamDtl_ID must
            // show the registration id. If no such label is found, lblExdID is null and the next
            // line throws.
            var lblExdID = (Label)(sender as Frame).FindByName("lblFreeExamDtl_ID");
            var freeExamdtl = new FreeExamDtlTab(lblExdID.Text);
            await Navigation.PushAsync(freeExamdtl);
        }

    }
}
