/*
 * Lists a class's online rooms and opens a tapped room in its external address. GetRooms fills
 * RoomsListView once, on the first appearance with internet. Handle_Clicked asks the server for
 * the tapped room's address using the stored customer, branch and token settings, then launches
 * that address.
 */
using Solmedex.Helpers;
using Solmedex.Services;
using System;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    public partial class ClassRoomsPage : ContentPage
    {
        private bool _firstAppearance = true;
        string ClassID = "0";

        public ClassRoomsPage()
        {
            InitializeComponent();
        }

        public ClassRoomsPage(string classID)
        {
            InitializeComponent();

            ClassID = classID;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_firstAppearance)
            {
                _firstAppearance = false;

                var connection = Connectivity.NetworkAccess;

                if (connection == NetworkAccess.Internet)
                {
                    await GetRooms();
                }
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        /// <summary>
        /// The loading page is shown before the status check, so each exit path, including the
        /// inactive-room return, hides it itself.
        /// </summary>
        private async void Handle_Clicked(object sender, EventArgs e)
        {
            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
            DependencyService.Get<ILodingPageService>().ShowLoadingPage();

            Model.Tables.Edu_OnlineClass room = (sender as Frame).BindingContext as Model.Tables.Edu_OnlineClass;

            // A room with status 0 is treated as inactive and never reaches the server.
            if (room.OnlineClass_Status == 0)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                await DisplayAlert("خطا", "این اتاق مجازی فعال نمی باشد", "تایید");
                return;
            }

            try
            {
                ApiTeacher apiTeacher = new ApiTeacher();
                var response = await apiTeacher.GetClassRoomUrlAsync(room.OnlineClass_ID.ToString(), Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
                string url = response.Content.ReadAsStringAsync().Result;
                url = url.Replace("\"", "");

                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // Any status other than OK shows the cleaned body as the error text.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // A body that is not an absolute URI makes the Uri constructor throw, so it
                    // ends in the catch with the generic message.
                    await Launcher.OpenAsync(new Uri(url));
                }
                else
                {
                    await DisplayAlert("خطا", url, "تایید");
                }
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
        /// Uses the ClassID given to the constructor. Failures are handled like the other pages:
        /// the loading page is hidden, then Login opens when the message contains 401, or a generic
        /// error is shown.
        /// </summary>
        private async Task GetRooms()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher apiTeacher = new ApiTeacher();
                var rooms = await apiTeacher.SelectAllClassRoomAsync(ClassID, Settings.AccessToken);

                RoomsListView.ItemsSource = rooms;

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
