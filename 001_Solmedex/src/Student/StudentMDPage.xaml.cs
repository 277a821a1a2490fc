/*
 * Hosts the student area as a master-detail page. The master holds a menu, an avatar and an edit
 * button, and the detail is a NavigationPage wrapping the dashboard. A menu selection logs out,
 * rebuilds the dashboard, or creates the chosen page type and pushes it on the detail stack.
 * Avatar and profile editing run only when Settings.CanEditProfile is "1". The back button asks
 * before closing the app once no inner page or open menu remains.
 */
using Rg.Plugins.Popup.Extensions;
using Solmedex.Helpers;
using Solmedex.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentMDPage : MasterDetailPage
    {
        public StudentMDPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;

            var avatar = new TapGestureRecognizer();
            avatar.Tapped += (s, e) => EditAvatar();
            MasterPage.ImgAvatar.GestureRecognizers.Add(avatar);

            MasterPage.BtnEdit.Clicked += (sender, e) => EditProfileClick();

            // OnToggleRequest is handed to the dashboard so it can open or close the menu.
            Detail = new NavigationPage(new StudentMDPageDetail(OnToggleRequest));
        }

        void OnToggleRequest()
        {
            IsPresented = !IsPresented;
        }

        private async void EditAvatar()
        {
            if (Settings.CanEditProfile != "1") return;

            AvatarUploader avatarUploader = new AvatarUploader();
            await avatarUploader.Show();
        }

        private async void EditProfileClick()
        {
            if (Settings.CanEditProfile != "1") return;

            IsPresented = false;
            await Detail.Navigation.PushAsync(new EditProfile());
        }

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as StudentMDPageMenuItem;
            if (item == null) return;

            if (item.CommadName == "logout")
            {
                var result = await DisplayAlert("اخطار", "آیا می خواهید از ناحیه کاربری خارج شوید؟", "بله", "خیر");
                if (result)
                {
                    // Clears the stored credentials and resets the IDs to "0", then replaces the
                    // whole MainPage. The return therefore skips the selection reset below.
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
                Detail = new NavigationPage(new StudentMDPageDetail(OnToggleRequest));
                IsPresented = false;
                Detail.Title = item.Title;
            }
            else
            {
                // The item's TargetType must be a Page type with a parameterless constructor;
                // otherwise CreateInstance or the cast throws.
                var page = (Page)Activator.CreateInstance(item.TargetType);
                page.Title = item.Title;

                await Detail.Navigation.PushAsync(page);
                IsPresented = false;
            }

            // ItemSelected fires only when the selection changes, so clearing it lets the same
            // item be chosen again. A declined logout also reaches this line.
            MasterPage.ListView.SelectedItem = null;
        }

        protected override bool OnBackButtonPressed()
        {
            var mainPage = Application.Current.MainPage as MasterDetailPage;
            if (mainPage != null)
            {
                // Back is left to the default handling while the detail stack is deeper than its
                // root or the menu is open.
                var hasInnerPages = mainPage.Detail.Navigation.NavigationStack.Count > 1 || mainPage.IsPresented;
                if (!hasInnerPages)
                {
                    // OnBackButtonPressed must answer synchronously, so the press is consumed with
                    // true and the confirmation runs afterwards on the main thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var result = await DisplayAlert("اخطار!", "آیا مایل به خروج از برنامه هستید؟", "بله", "خیر");
                        if (result)
                        {
                            DependencyService.Get<ICloseApplication>().CloseApplication();
                        }
                    });
                    return true;
                }
                else
                {
                    return base.OnBackButtonPressed();
                }
            }
            // When the main page is not a MasterDetailPage, the press is consumed and nothing else
            // happens.
            return true;
        }
    }
}
