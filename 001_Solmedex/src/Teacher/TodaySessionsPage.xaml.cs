/*
 * Shows today's class sessions for the teacher and opens attendance for the one tapped. The
 * constructor writes today's Persian weekday and date into a header label. The first appearance
 * fetches today's sessions through ApiTeacher for the stored customer and branch, binds them, and
 * shows the footer only when there are none. Tapping a session copies its report row into a
 * ClassSessions model and pushes AttendancePage bound to that model.
 */
using Microcharts;
using Newtonsoft.Json;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using SkiaSharp;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    public partial class TodaySessionsPage : ContentPage
    {
        public bool FooterIsVisible { get; private set; }

        /// <summary>
        /// Keeps the fetch to the first appearance, so coming back from AttendancePage does not
        /// reload the list.
        /// </summary>
        bool _firstAppearance = true;
        public TodaySessionsPage()
        {
            InitializeComponent();
            // The header uses the device's local date, so it is computed once when the page is
            // built.
            lblToday.Text = GlobalFunctions.PersianDayOfWeek(DateTime.Now.Date) + " " + GlobalFunctions.PersianDate(DateTime.Now.Date);

        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                    await GetSessions();
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }
        async Task GetSessions()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());

                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher apiTeacher = new ApiTeacher();

                var sessions = await apiTeacher.SelectTodaySessionsAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);

                SessionsListView.ItemsSource = sessions;
                // An empty list shows the footer. The rebind that follows is needed because
                // FooterIsVisible has no change notification.
                FooterIsVisible = sessions.Count == 0;

                BindingContext = null;
                BindingContext = this;

                DependencyService.Get<ILodingPageService>().HideLoadingPage();

            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // A 401 in the exception text sends the user to Login. Other failures show the
                // error text after a fixed prefix.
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
        private async void Handle_Clicked(object sender, EventArgs e)
        {
            // Each tapped Frame is bound to a ClassSessionsReport row from the list.
            var baseModel = (sender as Frame).BindingContext as ClassSessionsReport;

            // AttendancePage is bound to a ClassSessions model, so the report row is copied field
            // by field. The report's ClassTeacherRel_Payment goes into
            // ClassSessionTeacherRel_Payment, so any field added to either type must be mapped
            // here by hand.
            var model = new Solmedex.Model.Views.ClassSessions()
            {
                ClassSessions_ID = baseModel.ClassSessions_ID,
                ClassSessions_Class_Ref = baseModel.ClassSessions_Class_Ref,
                ClassSessions_Room_Ref = baseModel.ClassSessions_Room_Ref,
                ClassSessions_No = baseModel.ClassSessions_No,
                ClassSessions_Date = baseModel.ClassSessions_Date,
                ClassSessions_BeginTime = baseModel.ClassSessions_BeginTime,
                ClassSessions_EndTime = baseModel.ClassSessions_EndTime,
                ClassSessions_Day = baseModel.ClassSessions_Day,
                ClassSessions_Delay = baseModel.ClassSessions_Delay,
                ClassSessions_Status = baseModel.ClassSessions_Status,
                ClassSessions_SessionSalary = baseModel.ClassSessions_SessionSalary,
                ClassSessions_Description = baseModel.ClassSessions_Description,
                ClassSessionTeacherRel_Payment = baseModel.ClassTeacherRel_Payment,
                ClassTeacherRel_PaymentType = baseModel.ClassTeacherRel_PaymentType,
                ClassSessions_TeacherConfirmed = baseModel.ClassSessions_TeacherConfirmed,
                Room_Name = baseModel.Room_Name,
                Room_Number = baseModel.Room_Number
            };
            AttendancePage attendacePage = new AttendancePage() { BindingContext = model };
            await Navigation.PushAsync(attendacePage);

        }
    }
}
