/*
 * Provides the master-detail shell: a menu list in the master pane and a NavigationPage in the
 * detail pane. A menu selection is dispatched by CommandName. Logout asks for confirmation and
 * then closes the app through a platform service. Dashboard replaces the detail stack. Help opens
 * the web help page externally. Any other item builds its TargetType by reflection and pushes it
 * onto the detail stack.
 */
using Solmedex.Helpers;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex
{
    public partial class MainPage : MasterDetailPage
    {
        public MainPage ()
        {
            // Only this constructor hides the navigation bar. The detail-page overload below
            // leaves it as it is.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;

            Detail = new NavigationPage(new MainPageDetail());
        }

        public MainPage ( Page detailpage )
        {
            InitializeComponent();
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
            Detail = new NavigationPage(detailpage);
        }

        async void ListView_ItemSelected ( object sender, SelectedItemChangedEventArgs e )
        {
            // This is null when the selection is cleared or the item is not a MainPageMenuItem.
            var item = e.SelectedItem as MainPageMenuItem;
            if ( item == null )
                return;

            if ( item.CommandName == "logout" )
            {
                if ( await DisplayAlert("اخطار", "آیا می خواهید از برنامه خارج شوید؟", "بله", "خیر") )
                {
                    DependencyService.Get<ICloseApplication>().CloseApplication();
                }
            }
            else if ( item.CommandName == "dashboard" )
            {
                // A new NavigationPage is created, which drops any pages pushed onto the old
                // detail stack.
                Detail = new NavigationPage(new MainPageDetail());

                IsPresented = false;
                Detail.Title = item.Title;


            }
            else if ( item.CommandName == "help" )
            {
                string url = Settings.Web_URL + "/Help/App/index.html";
                await Launcher.OpenAsync(new Uri(url));

                IsPresented = false;
            }
            else
            {
                // TargetType must be a Page with a public parameterless constructor. Otherwise the
                // reflection call or the cast throws.
                Page page = (Page)Activator.CreateInstance(item.TargetType);

                page.Title = item.Title;

                await Detail.Navigation.PushAsync(page);


                    IsPresented = false;

            }

            // Clearing the selection lets the same item be tapped again. The ItemSelected event
            // this raises arrives with a null item and returns early.
            MasterPage.ListView.SelectedItem = null;
        }



    }
}
