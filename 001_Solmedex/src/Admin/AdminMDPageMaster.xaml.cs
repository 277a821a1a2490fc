/*
 * Builds the admin drawer menu and exposes its ListView through a public field so the host page
 * can subscribe to selection. Items whose CommadName is dashboard or logout are handled as
 * commands. The rest are opened by creating their TargetType.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdminMDPageMaster : ContentPage
    {
        public ObservableCollection<AdminMDPageMenuItem> MenuItems { get; set; }
        public ListView ListView;
        public AdminMDPageMaster()
        {
            InitializeComponent();
            ListView = MenuItemsListView;
            createMenu();
        }
        private void createMenu()
        {
            // Each item without a CommadName needs a TargetType that is a Page with a
            // parameterless constructor. The logout item keeps the default type, which is never
            // created because its command matches first.
            MenuItems = new ObservableCollection<AdminMDPageMenuItem>(
    new[]
        {
                new AdminMDPageMenuItem { Id = 0, Title = "پیشخوان", TargetType = typeof(AdminMDPageDetail),
                    Icon = "ic_menu_dashboard.png",CommadName="dashboard"},
                new AdminMDPageMenuItem { Id = 1, Title = "گزارش همه شعب", TargetType = typeof(AllBranchReport),Icon = "all_report64.png" },
                new AdminMDPageMenuItem { Id = 2, Title = "گزارش هر شعبه", TargetType = typeof(BranchListPage),Icon = "bank64.png" },
                new AdminMDPageMenuItem { Id = 4, Title = "گزارش ورود و خروج", TargetType = typeof(AttendReportPage),Icon = "ic_checkin_list.png" },
                new AdminMDPageMenuItem { Id = 5, Title = "پیام ها", TargetType = typeof(Messaging.MessaginPageTab),Icon = "ic_inbox.png" },
                new AdminMDPageMenuItem { Id = 11, Title = "خروج", CommadName="logout", Icon="ic_menu_logout.png" },
       });
            MenuItemsListView.ItemsSource = MenuItems;
        }

    }
}
