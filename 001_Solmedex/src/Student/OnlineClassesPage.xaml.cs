/*
 * Lists the signed-in student's online class registrations, which are fetched once on first
 * appearance. A footer is shown when the list is empty. Tapping a row or its frame opens
 * ClassRoomsPage for that class. The page is its own binding context, so XAML bindings read
 * FooterIsVisible directly.
 */
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnlineClassesPage : ContentPage
    {
        /// <summary>
        /// Has a private setter and raises no change notification, so the page rebinds itself after
        /// changing it.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        private bool _firstAppearance = true;

        public OnlineClassesPage()
        {
            InitializeComponent();
            BindingContext = this;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                // If the device is offline on the first appearance, no later appearance retries,
                // because the flag is already false.
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    await GetRegistrations();
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<Solmedex.IMessage>().ShortTime(messsge);
                }
            }
        }
        private async Task GetRegistrations()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiStudent apiStudent = new ApiStudent();
                List<RegistrationStudent> registrations = await apiStudent.SelectAllOnlineClassAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
                ClassesListView.ItemsSource = registrations;
                // The footer shows only when the fetched list has zero items.
                FooterIsVisible = registrations.Count == 0;
                // Setting the context to null and back to the page forces every binding to read
                // FooterIsVisible again.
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

        /// <summary>
        /// Finds the registration label inside the tapped frame and uses that label's bound
        /// RegistrationStudent. This path passes Registration_Class_Ref, while Handle_ItemTapped
        /// passes Class_ID.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var registrationID = (sender as Frame).FindByName("lblRegistrationID") as Label;
            string clsId = (registrationID.BindingContext as RegistrationStudent).Registration_Class_Ref.ToString();
            await Navigation.PushAsync(new ClassRoomsPage(clsId));
        }

        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            RegistrationStudent reg = e.Item as RegistrationStudent;
            await Navigation.PushAsync(new ClassRoomsPage(reg.Class_ID.ToString()));
        }
    }
}
