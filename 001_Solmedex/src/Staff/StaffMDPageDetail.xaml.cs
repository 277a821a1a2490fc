/*
 * Shows the staff dashboard. It loads the signed-in customer's name and picture once, when the
 * page first appears while online, and reloads them whenever an AvatarUploader sends
 * "RefreshAvatar". Its tiles push the payments, attendance, messages and requests pages onto the
 * detail stack of the app's master-detail main page. Its menu button calls back into the host to
 * open the side menu.
 */
using Solmedex.Helpers;
using Solmedex.Messaging;
using Solmedex.Requests;
using Solmedex.Services;
using Solmedex.Teacher;
using Solmedex.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Staff
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StaffMDPageDetail : ContentPage
	{
		/// <summary>
		/// Guards OnAppearing, so coming back to this page from a pushed page does not fetch the
		/// profile again.
		/// </summary>
		private bool _firstAppearance = true;
		public StaffMDPageDetail(Action onToggleRequest)
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			btnMenu.Clicked += (s, e) => onToggleRequest();

			MessagingCenter.Subscribe<AvatarUploader>(this, "RefreshAvatar", (sender) =>
			{
				var current = Connectivity.NetworkAccess;
				if (current == NetworkAccess.Internet)
				{
					// The reload is started without being awaited. GetProfileInfo catches its own
					// exceptions, so a failure shows up as a toast.
					GetProfileInfo().ConfigureAwait(true);
				}
			});

		}
		private async void ImageHandle_Tapped(object sender, EventArgs e)
		{
			if (Settings.CanEditProfile != "1") return;

			AvatarUploader avatarUploader = new AvatarUploader();
			await avatarUploader.Show();
		}

		protected async override void OnAppearing()
		{
			if (_firstAppearance)
			{
				_firstAppearance = false;
				var current = Connectivity.NetworkAccess;
				if (current == NetworkAccess.Internet)
				{
					await GetProfileInfo();
				}
				else
				{
					string messsge = $"اینترنت شما قطع است";
					DependencyService.Get<IMessage>().ShortTime(messsge);
				}
			}

			base.OnAppearing();
		}
		private async Task GetProfileInfo()
		{
			try
			{


				// The loading overlay is hidden on both the success and the failure path,
				// including when no customer comes back.
				DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
				DependencyService.Get<ILodingPageService>().ShowLoadingPage();

				ApiCustomer apiCustomer = new ApiCustomer();
				// Customer_ID is parsed here, so a non-numeric value throws inside the try and is
				// reported like any other error.
				var customer = await apiCustomer.SelectCustomerAsync(long.Parse(Settings.Customer_ID), Settings.AccessToken);
				if (customer != null)
				{
					ApiBase apiBase = new ApiBase();
					// The result of this call is not used on this page.
					await apiBase.GetCompanyMoneyUnitAsync(Settings.Company_ID);


					lblCustomerName.Text = customer.Customer_FName + " " + customer.Customer_LName;

					string picPath = "Avatar.png";
					if (!string.IsNullOrEmpty(customer.Customer_Picture))
					{
						// For example, a picture value of "p.jpg" becomes Web_URL +
						// "/Files/p.jpg"; an empty value keeps Avatar.png.
						picPath = Settings.Web_URL + "/Files/" + customer.Customer_Picture;
					}
					CustomerPic.Source = picPath;
				}
				DependencyService.Get<ILodingPageService>().HideLoadingPage();
			}
			catch (Exception ex)
			{
				DependencyService.Get<ILodingPageService>().HideLoadingPage();
				// A message containing "401" sends the user to the login page; any other error is
				// shown as a short toast.
				if (ex.Message.Contains("401"))
				{
					await Navigation.PushAsync(new Login());
				}
				else
				{
					DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
				}

			}
		}
		private async void Handle_Tapped(object sender, EventArgs e)
		{
			if (Settings.CanEditProfile != "1") return;

			await Navigation.PushAsync(new EditProfile());
		}

		private async void btnEdit_ClickedAsync(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new EditProfile());
		}

		private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			// Pages are pushed on the main page's detail stack, which StaffMDPage's back handling
			// inspects; nothing happens if the main page is not master-detail.
			var masterDetail = Application.Current.MainPage as MasterDetailPage;
			if (masterDetail == null) return;
			// Each tile is matched by reference to its named Frame, so a sender that is not a
			// Frame matches none of them.
			if ((sender as Frame) == btnSalary)
			{
				await masterDetail.Detail.Navigation.PushAsync(new PaymentsPage());

			}
			if ((sender as Frame) == btnCheckIn)
			{
				await masterDetail.Detail.Navigation.PushAsync(new GPSAttendTabPage());

			}
			if ((sender as Frame) == btnMessages)
			{
				await masterDetail.Detail.Navigation.PushAsync(new MessaginPageTab());

			}
			if ((sender as Frame) == btnRequest)
			{
				await masterDetail.Detail.Navigation.PushAsync(new RequestListPage());

			}
		}
	}
}
