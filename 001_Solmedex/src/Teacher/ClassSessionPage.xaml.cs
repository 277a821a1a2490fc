/*
 * Loads the sessions of one class for a teacher and lets a session be opened for attendance. On
 * the first appearance it checks network access. If the device is online, GetClassSessions shows a
 * loading page and fetches sessions with the class ID, customer ID and access token. It binds them
 * to the list and sets FooterIsVisible when none come back. Tapping a session frame pushes
 * AttendancePage for that session, unless the page was built for a closed class.
 */
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    public partial class ClassSessionPage : ContentPage
    {
        public string ClassID { get; set; }
        public bool FooterIsVisible { get; private set; }

        /// <summary>
        /// OnAppearing fires again whenever the page returns to the top of the stack, such as after
        /// leaving AttendancePage, so this flag limits the fetch to the first appearance.
        /// </summary>
        private bool _firstAppearance = true;

        /// <summary>
        /// Defaults to true, so the parameterless constructor, which also leaves ClassID null,
        /// allows attendance.
        /// </summary>
        bool IsOpen = true;
        public ClassSessionPage()
        {
            InitializeComponent();
        }
        public ClassSessionPage(string clsID,bool isOpen)
        {
            InitializeComponent();
            ClassID = clsID;
            IsOpen = isOpen;           
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var internetAccess = Connectivity.NetworkAccess;
                if (internetAccess == NetworkAccess.Internet)
                {
                    await GetClassSessions();
                }
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }
        async System.Threading.Tasks.Task GetClassSessions()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher apiTeacher = new ApiTeacher();
                var sessions = await apiTeacher.SelectAllTeacherClassSessionsAsync(ClassID,Settings.Customer_ID, Settings.AccessToken);

                SessionsListView.ItemsSource = sessions;
                FooterIsVisible = sessions.Count() == 0;
                // Clearing the context and setting it again makes bindings re-read
                // FooterIsVisible, whose setter raises no change notice of its own.
                BindingContext = null;
                BindingContext = this;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // A 401 is recognised only by text in the exception message and sends the user to
                // Login; any other failure shows a long message.
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
            }
        }

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            if(!IsOpen)
            {
                await DisplayAlert("پیام", "این کلاس خاتمه یافته است و امکان حضور و غیاب مقدور نیست", "تایید");
                return;
            }

            // The tapped Frame carries its ClassSessions item as BindingContext, and that item
            // becomes AttendancePage's context.
            var model = (sender as Frame).BindingContext as ClassSessions;
            var attendacePage = new AttendancePage
            {
                BindingContext = model
            };
            await Navigation.PushAsync(attendacePage);
        }
    }
}
