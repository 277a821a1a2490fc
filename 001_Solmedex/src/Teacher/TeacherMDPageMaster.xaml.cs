/*
 * Side-menu page for the teacher role that builds the list of menu entries and shows the teacher's
 * name and avatar in its header. The constructor hands the XAML list, avatar image and edit button
 * out through public fields so the containing page can wire up selection and taps. It then starts
 * a profile load without awaiting it. An AvatarUploader "RefreshAvatar" message reloads the header
 * without checking connectivity first.
 */
using System;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Solmedex.Views;
using Solmedex.Services;
using Settings = Solmedex.Helpers.Settings;
using Solmedex.Messaging;

namespace Solmedex.Teacher
{
    public partial class TeacherMDPageMaster : ContentPage
    {
        /// <summary>
        /// Public aliases of XAML controls, filled in the constructor after InitializeComponent has
        /// created them.
        /// </summary>
        public ListView ListView;
        public string Avatar { get; set; }

        public string CustomerName { get; set; }
        public Image ImgAvatar;
        public Button BtnEdit;
        public ObservableCollection<TeacherMDPageMenuItem> MenuItems { get; set; }

        public TeacherMDPageMaster()
        {
            InitializeComponent();
            ListView = MenuItemsListView;
            ImgAvatar = imgAvatar;
            BtnEdit = btnEditProfile;
            // The edit button appears only when CanEditProfile is exactly "1".
            btnEditProfile.IsVisible = Settings.CanEditProfile == "1";
            BtnEdit.IsVisible = Settings.CanEditProfile == "1";
            createMenu();

            GetProfileInfo().ConfigureAwait(true);
            MessagingCenter.Subscribe<AvatarUploader>(this, "RefreshAvatar", (sender) =>
            {
                GetProfileInfo().ConfigureAwait(true);
            }
           );
        }


        /// <summary>
        /// Entries with a CommadName (dashboard, logout) carry a command for whoever handles
        /// selection. The logout entry sets no TargetType, so the constructor default, the
        /// dashboard page, applies.
        /// </summary>
        private void createMenu()
        {
            MenuItems = new ObservableCollection<TeacherMDPageMenuItem>(new[]
            {
                new TeacherMDPageMenuItem { Id = 0, Title = "پیشخوان", TargetType = typeof(TeacherMDPageDetail),Icon="ic_menu_dashboard.png",CommadName="dashboard" },
                new TeacherMDPageMenuItem{ Id = 1, Title = "دوره ها و کلاس ها",  TargetType = typeof(TeacherClassesPage),Icon="ic_menu_classes.png"},
                new TeacherMDPageMenuItem{ Id = 2, Title = "کلاس های آنلاین",  TargetType = typeof(OnlineClassesPage),Icon="ic_menu_online.png"},
                new TeacherMDPageMenuItem{ Id = 3, Title = "حضور و غیاب",  TargetType = typeof(TodaySessionsPage),Icon="ic_calendar.png"},
                new TeacherMDPageMenuItem{ Id = 4, Title = "ثبت ورود و خروج",  TargetType = typeof(GPSAttendTabPage),Icon="ic_menu_checkin.png"},
                new TeacherMDPageMenuItem{ Id = 5, Title = "حقوق و دستمزد",  TargetType = typeof(PaymentsPage),Icon="ic_menu_reserve.png"},
                new TeacherMDPageMenuItem{ Id = 11, Title = "زمان های آزاد",  TargetType = typeof(TeacherTimePage),Icon="ic_classtime.png"},
                new TeacherMDPageMenuItem{ Id = 11, Title = "پیام ها",  TargetType = typeof(Solmedex.Messaging.MessaginPageTab),Icon="ic_inbox.png"},
                new TeacherMDPageMenuItem{ Id = 15, Title = "درخواست ها",  TargetType = typeof(Solmedex.Requests.RequestListPage),Icon="application.png"},
                new TeacherMDPageMenuItem{ Id = 16, Title = "انتقادات و پیشنهادات",  TargetType = typeof(Solmedex.Requests.NewIdeaPage),Icon="application.png"},
                new TeacherMDPageMenuItem{ Id = 6,
                    Title = "خروج",  CommadName="logout" ,Icon="ic_menu_logout.png"},
            });
            // The fixed list has eleven entries with logout at index 10. Inserting at 10 therefore
            // puts the branch switch just above logout and keeps logout last.
            if (Settings.CanSwitch == "1")
            {
                MenuItems.Insert(10, new TeacherMDPageMenuItem { Id = 7, Title = "تغییر نحوه ورود و شعبه", TargetType = typeof(SelectBranch), Icon = "ic_menu_change.png" });
            }
            MenuItemsListView.ItemsSource = MenuItems;
        }
        /// <summary>
        /// Unlike the detail page, this shows no loading overlay and reports failures as a long
        /// toast. On a null customer, the name and image stay as they were.
        /// </summary>
        private async Task GetProfileInfo()
        {
            string picPath = "Avatar.png";
            try
            {
                ApiCustomer apiCustomer = new ApiCustomer();
                Solmedex.Model.Tables.Pub_Customer customer = await apiCustomer.SelectCustomerAsync(long.Parse(Settings.Customer_ID), Settings.AccessToken);
                if (customer != null)
                {
                    CustomerName = customer.Customer_FName + " " + customer.Customer_LName;
                    lblCustomerName.Text = CustomerName;
                    if (!string.IsNullOrEmpty(customer.Customer_Picture))
                    {
                        picPath = Settings.Web_URL + "/Files/" + customer.Customer_Picture;
                    }
                    this.Avatar = picPath;
                    imgAvatar.Source = Avatar;
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }
        }

    }
}
