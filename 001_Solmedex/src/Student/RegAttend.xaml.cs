/*
 * Shows the attendance records for one registration, whose id is passed to the constructor. The
 * list is fetched once, on the first appearance and only when the device reports internet access.
 * A 401 in the error message sends the user to the login page, and any other failure shows a long
 * toast.
 */
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegAttend : ContentPage
    {
        private bool _firstAppearance = true;
        /// <summary>
        /// Starts as "0" and is replaced by the constructor argument. It is sent to the server as a
        /// string without any parsing.
        /// </summary>
        string RegID = "0";
        public RegAttend(string regID)
        {
            InitializeComponent();
            RegID = regID;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if(_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    await GetRegAttendance();
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<Solmedex.IMessage>().ShortTime(messsge);
                }
            }
     
        }
        private async Task GetRegAttendance()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiStudent apiStudent = new ApiStudent();
                // The call uses only the registration id and the stored access token, not the
                // customer or branch ids.
                List<Attendance> attends = await apiStudent.SelectRegAttendanceAsync(RegID, Settings.AccessToken);
                AttendListView.ItemsSource = attends;
                // The loading page is hidden on success here and in the catch on failure, so it
                // does not stay on screen.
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
    }
}
