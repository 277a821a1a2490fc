/*
 * Lists a class's online rooms and opens a chosen room through the device launcher. Rooms load
 * once, on the first appearance when online; tapping a room asks the server for its URL, sending
 * the student's customer ID, branch ID and token.
 */
using System;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
	public partial class ClassRoomsPage : ContentPage
	{
		bool _firstAppearance = true;
		/// <summary>
		/// Stays "0" when the parameterless constructor is used.
		/// </summary>
		private string ClassID = "0";
		public ClassRoomsPage ()
		{
			InitializeComponent ();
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
				NetworkAccess access = Connectivity.NetworkAccess;
				if (access == NetworkAccess.Internet)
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
		/// Handles a tap on a room's Frame, whose binding context is the Edu_OnlineClass item. A
		/// room with status 0 is refused before any request is sent; the finally block still hides
		/// the loading page after that early return.
		/// </summary>
		private async void Handle_Clicked(object sender, EventArgs e)
		{
            try
            {
				DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                Edu_OnlineClass room = (sender as Frame).BindingContext as Edu_OnlineClass;
                if (room.OnlineClass_Status == 0)
                {
                    await DisplayAlert("خطا", "این اتاق مجازی فعال نمی باشد", "تایید");
                    return;
                }
                ApiStudent apiStudent = new ApiStudent();
                var response = await apiStudent.GetClassRoomUrlAsync(room.OnlineClass_ID.ToString(), Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
                var url = response.Content.ReadAsStringAsync().Result;
                // The body is a JSON-quoted string; removing the quotes leaves the bare URL on
                // success, or the error text shown below on failure.
                url = url.Replace("\"", "");
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {					
					// Only a 200 status opens the URL; 401 sends the user to login, and any other
					// status shows the body as the error.
					await Launcher.OpenAsync(new Uri(url));
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await Navigation.PushAsync(new Login());
                }
                else {
                    await DisplayAlert("خطا",url , "تایید");
                }
            }
            catch (Exception)
            {
                DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
            }
			finally { DependencyService.Get<ILodingPageService>().HideLoadingPage(); }
			


		}

		private async System.Threading.Tasks.Task GetRooms()
		{
			try
			{
				DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
				DependencyService.Get<ILodingPageService>().ShowLoadingPage();
				ApiStudent apiStudent = new ApiStudent();
				var rooms = await apiStudent.SelectAllClassRoomAsync(ClassID, Settings.AccessToken);
                RoomsListView.ItemsSource = rooms;
				DependencyService.Get<ILodingPageService>().HideLoadingPage();
			}
			catch (Exception ex)
			{
				DependencyService.Get<ILodingPageService>().HideLoadingPage();
				// An authorisation failure is recognised only by "401" in the exception message.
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
