/*
 * Lists the current customer's issued certificates and opens the detail page for the one tapped.
 * On first appearance it fetches the list through ApiStudent using the stored customer, branch,
 * company and token settings, fills the list view, and shows the footer only when the list is
 * empty. Tapping an item reads the certificate ID from a label inside its frame and pushes
 * CertificateDtlPage with it.
 */
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    public partial class CertificatesPage : ContentPage
    {
        public bool FooterIsVisible { get; private set; }
        /// <summary>
        /// Limits the automatic fetch to the first time the page appears, so returning from a
        /// detail page keeps the existing list.
        /// </summary>
        bool _firstAppearance = true;
        public CertificatesPage()
        {
            InitializeComponent();
            BindingContext = this;
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                    await GetCertificates();
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }
        async Task GetCertificates()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());

                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent apiStudent = new ApiStudent();

                var certlist = await apiStudent.SelectAllCertificateIssueAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.Company_ID, Settings.AccessToken);

                CertListView.ItemsSource = certlist;

                // The footer is shown only for an empty result. The rebind that follows is needed
                // because FooterIsVisible raises no change notification.
                FooterIsVisible = certlist.Count == 0;

                BindingContext = null;
                BindingContext = this;

                DependencyService.Get<ILodingPageService>().HideLoadingPage();

            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // A 401 in the exception text sends the user to Login instead of showing an error.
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

        private async void Handle_Tapped(object sender, EventArgs e)
        {
            // The ID comes from the Text of a named label inside the tapped Frame, so the item
            // template must keep a label called lblCertificateIssue_ID.
            Label lblCertID = (Label)(sender as Frame).FindByName("lblCertificateIssue_ID");
            CertificateDtlPage certDtlPage = new CertificateDtlPage(lblCertID.Text);

            await Navigation.PushAsync(certDtlPage);
        }
    }
}
