/*
 * Runs the admin area as a master-detail shell whose menu decides what the detail pane shows. The
 * dashboard detail gets a callback that flips IsPresented, so its own menu button can open or
 * close the drawer. Each selection either logs out, rebuilds the dashboard or pushes a page built
 * from the item's TargetType.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdminMDPage : MasterDetailPage
    {
        public AdminMDPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;

            Detail = new NavigationPage(new AdminMDPageDetail(() => OnToggleRequest()));
        }
        private void OnToggleRequest()
        {
            IsPresented = !IsPresented;
        }
        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as AdminMDPageMenuItem;
            // Clearing SelectedItem below raises this event again with a null item, which ends
            // here.
            if (item == null)
                return;
            if (item.CommadName == "logout")
            {
                var result = await DisplayAlert("اخطار", "آیا می خواهید از ناحیه کاربری خارج شوید؟", "بله", "خیر");
                if (result)
                {
                    // Writes back the same values the getters return when a key is unset.
                    Helpers.Settings.User_ID = "";
                    Helpers.Settings.AccessToken = "";
                    Helpers.Settings.Customer_ID = "0";
                    Helpers.Settings.Password = "";
                    Helpers.Settings.Branch_ID = "0";
                    Helpers.Settings.Company_ID = "0";
                    Application.Current.MainPage = new MainPage();
                    return;
                } 
            }
            else
            if (item.CommadName == "dashboard")
            {
                Detail = new NavigationPage(new AdminMDPageDetail(() => OnToggleRequest()));
                IsPresented = false;
                Detail.Title = item.Title;
            }
            else
            {
                // TargetType needs a public parameterless constructor and must derive from Page,
                // or this line throws.
                var page = (Page)Activator.CreateInstance(item.TargetType);
                page.Title = item.Title;

                await Detail.Navigation.PushAsync(page);
                IsPresented = false;
            }
            // Clearing the selection lets the same item fire again; a confirmed logout returns
            // before this.
            MasterPage.ListView.SelectedItem = null;

        }
    }
}
