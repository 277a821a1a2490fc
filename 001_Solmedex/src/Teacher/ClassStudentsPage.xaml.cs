/*
 * Lists the students registered in one class. The constructor stores the class ID. On the first
 * appearance with internet access, GetClassStudents shows a loading page, fetches registrations
 * with the class ID and access token, binds them and sets FooterIsVisible when the list is empty.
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
    public partial class ClassStudentsPage : ContentPage
    {
        public string ClassID;

        public bool FooterIsVisible { get; private set; }

        /// <summary>
        /// Later appearances, such as returning from a pushed page, skip the reload.
        /// </summary>
        private bool _firstAppearance = true;
        public ClassStudentsPage(string clsID)
        {
            InitializeComponent();
            ClassID = clsID;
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
                    await GetClassStudents(ClassID);
                }
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        /// <summary>
        /// Uses its clsID parameter rather than the field; OnAppearing passes the field in.
        /// </summary>
        async System.Threading.Tasks.Task GetClassStudents(string clsID)
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher apiTeacher = new ApiTeacher();
                var students = await apiTeacher.SelectAllRegistrationAsync(clsID, Settings.AccessToken);

                StudentsListView.ItemsSource = students;
                FooterIsVisible = students.Count() == 0;
                // Resetting the context to null and back makes bindings re-read FooterIsVisible,
                // which raises no change notice itself.
                BindingContext = null;
                BindingContext = this;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

            }
            catch (Exception ex)
            {
                // The loading page is hidden before any navigation or message; a 401 in the
                // exception text pushes Login, and anything else shows a long message.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
            }
        }
    }
}
