/*
 * Hosts the staff area as a master-detail page. The side menu from StaffMDPageMaster decides what
 * the detail pane shows, and the dashboard in the detail pane opens and closes the menu through a
 * callback. A menu selection logs out, rebuilds the dashboard, or pushes a page created from the
 * item's TargetType. The back button asks before exiting when nothing is left to pop.
 */
using Solmedex.Helpers;
using Solmedex.Messaging;
using Solmedex.Requests;
using Solmedex.Services;
using Solmedex.Teacher;
using Solmedex.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Staff
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StaffMDPage : MasterDetailPage
	{
		public StaffMDPage()
		{
			NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();
			MasterPage.ListView.ItemSelected += ListView_ItemSelected;


			var tapRecognizer = new TapGestureRecognizer();
			tapRecognizer.Tapped += (s, e) => { EditAvatar(); };
			MasterPage.ImgAvatar.GestureRecognizers.Add(tapRecognizer);

			MasterPage.BtnEdit.Clicked += (sender, e) => { EditProfileClick(); };

			// The dashboard receives OnToggleRequest as a delegate, so its menu button can flip
			// IsPresented without holding a reference to this page.
			Detail = new NavigationPage(new StaffMDPageDetail(() => OnToggleRequest()));
		}


		void OnToggleRequest()
		{
			IsPresented = !IsPresented;
		}

		private async void EditAvatar()
		{
			// Avatar and profile editing are allowed only when the stored flag is exactly "1".
			if (Settings.CanEditProfile != "1") return;

			AvatarUploader avatarUploader = new AvatarUploader();
			await avatarUploader.Show();
		}

		private async void EditProfileClick()
		{
			if (Settings.CanEditProfile != "1") return;

			this.IsPresented = false;
			await Detail.Navigation.PushAsync(new EditProfile());
		}
		async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var item = e.SelectedItem as StaffMDPageMenuItem;

			// Clearing SelectedItem at the end of this handler raises the event again with null,
			// and that second call stops here.
			if (item == null)
				return;

			if (item.CommadName == "logout" )
			{
				var isLogout = await DisplayAlert("اخطار", "آیا می خواهید از ناحیه کاربری خارج شوید؟", "بله", "خیر");
				if (isLogout)
				{
					// Session values are reset before the main page is replaced, so the next
					// screen starts with no token or IDs.
					Settings.User_ID = "";
					Settings.AccessToken = "";
					Settings.Customer_ID = "0";
					Settings.Password = "";
					Settings.Branch_ID = "0";
					Settings.Company_ID = "0";
					Application.Current.MainPage = new MainPage();
					return;
				}
			}
			else if (item.CommadName == "dashboard")
			{
				// A fresh NavigationPage replaces the detail, dropping every page that had been
				// pushed.
				Detail = new NavigationPage(new StaffMDPageDetail(() => OnToggleRequest()));
				IsPresented = false;
				Detail.Title = item.Title;
			}

			else
			{
				// Activator needs a public parameterless constructor on TargetType.
				var page = (Page)System.Activator.CreateInstance(item.TargetType);
				page.Title = item.Title;

				await Detail.Navigation.PushAsync(page);
				IsPresented = false;
			}

			// Resetting the selection lets the same item be chosen again later.
			MasterPage.ListView.SelectedItem = null;
		}

		protected override bool OnBackButtonPressed()
		{

			var mdp = Application.Current.MainPage as MasterDetailPage;
			if (mdp != null)
			{
				// Back goes to the default handler while the detail stack holds more than one page
				// or the menu is open.
				var hasInnerPages = (mdp.Detail.Navigation.NavigationStack.Count > 1 || mdp.IsPresented);
				if (!hasInnerPages)
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						bool isExit = await DisplayAlert("اخطار!", "آیا مایل به خروج از برنامه هستید؟", "بله", "خیر");
						if (isExit)
						{
							DependencyService.Get<ICloseApplication>().CloseApplication();
						}
					});
					// Returning true consumes the press; the exit prompt runs on the main thread
					// after this method returns.
					return true;
				}
				else
					return base.OnBackButtonPressed();
			}

			// If the main page is not a master-detail page, the press is still consumed and
			// nothing else happens.
			return true;
		}
	}
}
