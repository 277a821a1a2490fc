/*
 * Builds the student side menu and its header: a fixed list of menu items, with one extra entry
 * when switching is allowed, is bound to the list view, and the header shows the customer's name
 * and avatar fetched from the API. The profile is requested once from the constructor and again
 * whenever an avatar upload posts its refresh message, without a connectivity check. Public fields
 * expose the list, avatar image and edit button to code outside the class.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Solmedex.Helpers;
using Solmedex.Views;
using Solmedex.Services;
using Solmedex.Messaging;
using Solmedex.Requests;
using Solmedex.Model.Views;

namespace Solmedex.Student
{
    public partial class StudentMDPageMaster : ContentPage
    {

        /// <summary>
        /// These alias the XAML-named controls and are assigned in the constructor after
        /// InitializeComponent, so they are null before it runs.
        /// </summary>
        public ListView ListView;
        public Image ImgAvatar;
        public Button BtnEdit;

        public string Avatar { get; set; }
        public string CustomerName { get; set; }

        public ObservableCollection<StudentMDPageMenuItem> MenuItems { get; set; }


        public StudentMDPageMaster()
        {
            InitializeComponent();
            ListView = MenuItemsListView;
            ImgAvatar = imgAvatar;
            BtnEdit = btnEditProfile;
            // The edit button is shown only when CanEditProfile is exactly "1".
            btnEditProfile.IsVisible = Settings.CanEditProfile == "1";
            BtnEdit.IsVisible = Settings.CanEditProfile == "1";
            createMenu();
            // Not awaited: the constructor returns before the profile arrives, and any error is
            // reported inside GetProfileInfo.
            GetProfileInfo().ConfigureAwait(true);
            MessagingCenter.Subscribe<AvatarUploader>
            (this, "RefreshAvatar", (sender) => {
                GetProfileInfo().ConfigureAwait(true);
            });
        }

        private void createMenu()
        {
            // Entries without CommadName leave it null; the dashboard and logout entries are the
            // ones carrying a command name.
            StudentMDPageMenuItem[] menuItems = new StudentMDPageMenuItem[]
            {
                new StudentMDPageMenuItem { Id = 0, Title = "پیشخوان", TargetType = typeof(StudentMDPageDetail),Icon ="ic_menu_dashboard.png",CommadName="dashboard"},
                new StudentMDPageMenuItem { Id = 1, Title = "دوره ها و کلاس ها", TargetType = typeof(StudentClasses) , Icon ="ic_menu_classes.png"},
                new StudentMDPageMenuItem { Id = 2, Title = "پیش ثبت نام ها", TargetType = typeof(WaitingListPage) , Icon ="ic_menu_waiting.png"},
                new StudentMDPageMenuItem { Id = 3, Title = "کلاس های آنلاین", TargetType = typeof(OnlineClassesPage) , Icon ="ic_menu_online.png"},
                new StudentMDPageMenuItem { Id = 13, Title = "کلاس های امروز شما", TargetType = typeof(TodaySessionsPage) , Icon ="ic_menu_classes.png"},
                new StudentMDPageMenuItem { Id = 4, Title = "پیش ثبت نام جدید", TargetType = typeof(NewWaitingPage), Icon ="ic_menu_reserve.png"},
                new StudentMDPageMenuItem { Id = 5, Title = "ثبت نام جدید", TargetType = typeof(NewRegistrationPage) , Icon ="ic_menu_register.png"},
                new StudentMDPageMenuItem { Id = 6, Title = "اعتبارات", TargetType = typeof(CreditPaymentsTab) , Icon ="ic_menu_bag.png"},
                new StudentMDPageMenuItem { Id = 4, Title = "ثبت ورود و خروج", TargetType = typeof(GPSAttendTabPage), Icon ="ic_menu_checkin.png"},
                new StudentMDPageMenuItem { Id = 8, Title = "آزمون های آزاد", TargetType = typeof(FreeExamsPage) , Icon ="ic_menu_exam.png"},
                new StudentMDPageMenuItem { Id = 9, Title = "ثبت نام در آزمون", TargetType = typeof(NewFreeExam) , Icon ="ic_menu_exam.png"},
                new StudentMDPageMenuItem { Id = 10, Title = "گواهینامه ها", TargetType = typeof(CertificatesPage) , Icon ="ic_menu_certificate.png"},
                new StudentMDPageMenuItem { Id = 11, Title = "پیام ها", TargetType = typeof(MessaginPageTab) , Icon ="ic_inbox.png"},
                new StudentMDPageMenuItem { Id = 15, Title = "درخواست ها", TargetType = typeof(RequestListPage) , Icon ="application.png"},
                new StudentMDPageMenuItem { Id = 16, Title = "انتقادات و پیشنهادات", TargetType = typeof(NewIdeaPage) , Icon ="application.png"},

                new StudentMDPageMenuItem { Id = 12, Title = "خروج", CommadName="logout" , Icon ="ic_menu_logout.png"}
            };
            MenuItems = new ObservableCollection<StudentMDPageMenuItem>(menuItems);
            if (Settings.CanSwitch == "1")
            {
                // The array holds 16 items with logout at index 15, so inserting at 15 places the
                // branch switch entry just before logout and moves logout to index 16, keeping it
                // last.
                MenuItems.Insert(15, new StudentMDPageMenuItem { Id = 14, Title = "تغییر نحوه ورود و شعبه", TargetType = typeof(SelectBranch), Icon = "ic_menu_change.png" });
            }
            MenuItemsListView.ItemsSource = MenuItems;
        }

        private async Task GetProfileInfo()
        {
            string picPath = "Avatar.png";
            try
            {
                ApiCustomer apiCustomer = new ApiCustomer();
                // An unparsable Customer_ID or any failed call lands in the catch and shows a long
                // error message, leaving name and avatar at their previous values.
                var customer = await apiCustomer.SelectCustomerAsync(long.Parse(Settings.Customer_ID), Settings.AccessToken);
                if (customer != null)
                {
                    //show customer Fname Lname
                    ApiStudent apiStudent = new ApiStudent();
                    // Awaited before the name is set, so if this call throws, neither the name nor
                    // the avatar changes.
                    await apiStudent.GetStudentDebtDemandAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
                    CustomerName = customer.Customer_FName + " " + customer.Customer_LName;
                    lblCustomerName.Text = CustomerName;
                    if (!string.IsNullOrEmpty(customer.Customer_Picture))
                    {
                        picPath = Settings.Web_URL + "/Files/" + customer.Customer_Picture;
                    }
                    Avatar = picPath;
                    imgAvatar.Source = Avatar;
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>(DependencyFetchTarget.GlobalInstance).LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }
        }
    }
    public class StudentMDPageMenuItem
    {
        public StudentMDPageMenuItem()
        {
            // Default for every entry that sets no TargetType, so the logout item also carries the
            // dashboard page type and is told apart only by its command name.
            TargetType = typeof(StudentMDPageDetail);
        }
        public int Id { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        public Type TargetType { get; set; }
        public string CommadName { get; set; }

    }
}
