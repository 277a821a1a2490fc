using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Solmedex
{
    public partial class MainPageMaster : ContentPage
    {
        public ObservableCollection<MainPageMenuItem> MenuItems { get; set; }
        /// <summary>
        /// A public field so MainPage can subscribe to ItemSelected.
        /// </summary>
        public ListView ListView;

        public MainPageMaster()
        {
            InitializeComponent();
            ListView = MenuItemsListView;
            createMenu();
        }

        private void createMenu()
        {
            // Only the login entry uses TargetType; the others are dispatched in MainPage by
            // CommandName ("dashboard", "help", "logout").
            MenuItems = new ObservableCollection<MainPageMenuItem>(new[]
            {
                new MainPageMenuItem { Title = "پیشخوان", CommandName = "dashboard" },
                new MainPageMenuItem { Title = "ورود به ناحیه کاربری", TargetType = typeof(Login) },
                new MainPageMenuItem { Title = "راهنما", CommandName = "help" },
                new MainPageMenuItem { Title = "خروج", CommandName = "logout" },
            });
            MenuItemsListView.ItemsSource = MenuItems;
        }
    }
}
