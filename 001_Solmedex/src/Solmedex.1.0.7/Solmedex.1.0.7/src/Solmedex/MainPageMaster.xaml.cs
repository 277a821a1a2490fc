using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Solmedex
{
    public partial class MainPageMaster : ContentPage
    {
        public ObservableCollection<MainPageMenuItem> MenuItems { get; set; }
        public ListView ListView;

        public MainPageMaster()
        {
            InitializeComponent();
            ListView = MenuItemsListView;
            createMenu();
        }

        private void createMenu()
        {
            MenuItems = new ObservableCollection<MainPageMenuItem>(new[]
            {
                new MainPageMenuItem { Id = 0, Title = "پیشخوان", TargetType = typeof(MainPageDetail), Icon = "ic_menu_dashboard.png", CommandName = "dashboard" },
                new MainPageMenuItem { Id = 1, Title = "ورود به ناحیه کاربری", TargetType = typeof(Login), Icon = "ic_menu_login.png" },
                new MainPageMenuItem { Id = 2, Title = "راهنما", Icon = "ic_menu_help.png", CommandName = "help" },
                new MainPageMenuItem { Id = 3, Title = "خروج", Icon = "ic_menu_logout.png", CommandName = "logout" },
            });
            MenuItemsListView.ItemsSource = MenuItems;
        }
    }
}
