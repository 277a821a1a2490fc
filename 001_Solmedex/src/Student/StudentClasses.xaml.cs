/*
 * Lists the signed-in student's class registrations and opens a registration's details when one is
 * tapped. On first appearance, and only with internet access, GetRegistrations fetches
 * registrations for the customer and branch stored in Helpers.Settings. It shows them and sets
 * FooterIsVisible when there are none. The tap handler reads the registration ID and class
 * reference from the tapped row and pushes RegistrationInfo.
 */
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentClasses : ContentPage
    {
        /// <summary>
        /// True only when the fetched list is empty, so the footer shows in place of rows.
        /// </summary>
        public bool FooterIsVisible { get; private set; }

        private bool _firstAppearance = true;

        public StudentClasses()
        {
            InitializeComponent();

            BindingContext = this;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Prevents a refetch each time the page reappears, such as after returning from
            // RegistrationInfo.
            if (_firstAppearance)
            {
                _firstAppearance = false;

                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    await GetRegistrations();
                }
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        private async Task GetRegistrations()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                var apiStudent = new ApiStudent();

                var registrations = await apiStudent.SelectAllRegistrationAsync(Helpers.Settings.Customer_ID, Helpers.Settings.Branch_ID, Helpers.Settings.AccessToken);
                ClassesListView.ItemsSource = registrations;
                FooterIsVisible = registrations.Count == 0;

                // FooterIsVisible raises no change notification, so the context is cleared and
                // reassigned to refresh the bindings.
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
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Expects the sender to be a Frame containing a Label named lblRegistrationID. Its
            // text is the registration ID and its BindingContext is the row's Registration. Any
            // other shape makes a cast or dereference here throw.
            Label registrationID = (Label)((sender as Frame).FindByName("lblRegistrationID"));
            string regID = registrationID.Text;
            string clsId = (registrationID.BindingContext as Registration).Registration_Class_Ref.ToString();
            await Navigation.PushAsync(new RegistrationInfo(regID, clsId));
        }
    }
}
