/*
 * Hosts the teacher area as a master-detail page. The master menu drives navigation inside a
 * detail NavigationPage that starts on TeacherMDPageDetail. Menu items are handled by command
 * name: "logout" clears the stored session, "dashboard" resets the detail stack, and any other
 * item creates its target page and pushes it. The avatar and edit-profile controls act only when
 * Settings.CanEditProfile is "1". When there is nothing left to pop, the back button asks before
 * closing the app.
 */
using System;
using Solmedex.Helpers;
using Solmedex.Services;
using Solmedex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    public partial class TeacherMDPage : MasterDetailPage
    {
        public TeacherMDPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
            var gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e) => EditAvatar();
            MasterPage.ImgAvatar.GestureRecognizers.Add(gestureRecognizer);
            MasterPage.BtnEdit.Clicked += (sender, e) => EditProfileClick();

            // The detail page receives OnToggleRequest so it can open or close the master menu by
            // flipping IsPresented.
            Detail = new NavigationPage(new TeacherMDPageDetail(OnToggleRequest));
        }
        void OnToggleRequest() => IsPresented = !IsPresented;

        async void EditAvatar()
        {
            if (Settings.CanEditProfile != "1")
                return;

            AvatarUploader avatarUploader = new AvatarUploader();

            await avatarUploader.Show();

        }
        async void EditProfileClick()
        {
            if (Settings.CanEditProfile != "1")
                return;

            IsPresented = false;
            await Detail.Navigation.PushAsync(new EditProfile());
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as TeacherMDPageMenuItem;
            if (item == null)
                return;

            if (item.CommadName == "logout")
            {
                // If confirmed, the stored session values are reset, MainPage replaces the whole
                // app page, and the method returns before the selection reset. If declined,
                // control falls through to clear the selection so the same item can be chosen
                // again.
                var result = await DisplayAlert("اخطار", "آیا می خواهید از ناحیه کاربری خارج شوید؟", "بله", "خیر");
                if (result == true)
                {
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
                // A new NavigationPage replaces the detail, discarding any pages pushed onto the
                // old stack.
                Detail = new NavigationPage(new TeacherMDPageDetail(OnToggleRequest));
                IsPresented = false;

                Detail.Title = item.Title;
            }
            else
            {
                // TargetType must have a public parameterless constructor and derive from Page;
                // otherwise this line throws.
                var page = (Page)Activator.CreateInstance(item.TargetType);
                page.Title = item.Title;

                await Detail.Navigation.PushAsync(page);
                IsPresented = false;
            }

            MasterPage.ListView.SelectedItem = null;
        }

        protected override bool OnBackButtonPressed()
        {
            var masterDetailPage = Xamarin.Forms.Application.Current.MainPage as MasterDetailPage;
            if (masterDetailPage != null)
            {
                // A back press counts as an exit request only when the detail stack holds a single
                // page and the menu is closed. Returning true consumes the press while the alert
                // runs on the main thread.
                bool isSecondCard = masterDetailPage.Detail.Navigation.NavigationStack.Count > 1 || masterDetailPage.IsPresented;
                if (!isSecondCard)
                {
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
            else
            {
                // If the app's main page is not a master-detail page, the back press is consumed
                // and ignored.
                return true;
            }
        }
    }

}
