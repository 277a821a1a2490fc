/*
 * Drives the student, teacher, staff and admin shells through login, dashboard figures, menu and
 * tile navigation, and logout, checking the Settings each login and logout leaves behind. Shows
 * reads only the first screen line, where the navigation path sits, so it can tell which page is
 * on top whatever the rest of the screen holds. OpensPages and BackAsksThenLogout are shared by
 * the role tests. Both expect the shell's detail page to be in front when they start, and
 * BackAsksThenLogout ends logged out on the guest page.
 */
using System.Linq;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Xunit;

namespace Solmedex.Tests
{
    public class ShellTests : AppTest
    {
        // The page on top of the shell's detail (the first line of the screen).
        static void Shows(string shell, string page, string screen)
        {
            // Only the first line carries the page path; the lines after it list the views.
            var top = screen.Split('\n')[0];
            Assert.StartsWith(shell + " > NavigationPage", top);
            // The trailing space stops a page name from matching a longer name that merely starts
            // with it.
            Assert.Contains("> " + page + " ", top);
        }

        // Each menu item (by its number) and each named tile opens its page on the shell's detail; back returns.
        static void OpensPages(string shell, string[] menu, params (string view, string page)[] tiles)
        {
            // Menu positions start at 2, so menu[0] opens with Menu(2) and menu[i] with Menu(i +
            // 2). The array must follow the menu's own order.
            for (int i = 0; i < menu.Length; i++)
            {
                Shows(shell, menu[i], Menu(i + 2));
                // Each back is checked to land on the shell's detail again, so every menu step
                // starts from the same page.
                Shows(shell, shell + "Detail", Do("back"));
            }
            foreach (var (view, page) in tiles)
            {
                // A tile is tapped by its view name. Unlike in the menu loop, the back after it is
                // not checked.
                Shows(shell, page, Do("tap " + view));
                Do("back");
            }
        }

        // Back on the dashboard asks to leave the app: "no" stays, "yes" closes it. Logout clears the login and shows the guest page.
        void BackAsksThenLogout(string shell, int logoutItem, string nationalCode, string password)
        {
            // This back relies on the shell's detail being in front, which is where OpensPages
            // leaves it.
            Assert.Contains("alert \"اخطار!\": آیا مایل به خروج از برنامه هستید؟", Do("back"));
            Shows(shell, shell + "Detail", Do("answer خیر"));
            Do("back");
            Assert.Contains("exit: the app is closed", Do("answer بله"));
            Shows(shell, shell + "Detail", Login(nationalCode, password));
            Assert.Contains("آیا می خواهید از ناحیه کاربری خارج شوید؟", Menu(logoutItem));
            Assert.StartsWith("MainPage > NavigationPage > MainPageDetail", Do("answer بله"));
            // Logout must reset the token, user and password to empty and the three ids to "0".
            // The tuple compares all six values at once.
            Assert.Equal(("", "", "0", "0", "0", ""), (Settings.AccessToken, Settings.User_ID, Settings.Customer_ID, Settings.Branch_ID, Settings.Company_ID, Settings.Password));
        }

        [Fact]
        public void StudentShellShowsTheStudentsFiguresAndOpensEachPage()
        {
            var screen = Login("0012345678", "1234");
            Assert.Contains("lblCreditCaption Label: اعتبار - ریال", screen);
            Assert.Contains("lblCredit Label: 1,500,000", screen);
            Assert.Contains("lblRegCount Label: 3", screen);
            Assert.Contains("lblWaitCount Label: 2", screen);
            Assert.Contains("lblMsgCount Label: 2", screen);

            // Marking one of the two unread messages as read in the store, then returning to the
            // dashboard with Menu(1), must drop the count from 2 to 1. This shows the count is
            // read again on the later visit.
            Store.L<Pub_MessageUser>().First(m => m.MessageUser_ID == 2).MessageUser_IsRead = true;
            Assert.Contains("lblMsgCount Label: 1", Menu(1));

            OpensPages("StudentMDPage",
                new[] { "StudentClasses", "WaitingListPage", "OnlineClassesPage", "TodaySessionsPage", "NewWaitingPage", "NewRegistrationPage", "CreditPaymentsTab",
                    "GPSAttendTabPage", "FreeExamsPage", "NewFreeExam", "CertificatesPage", "MessaginPageTab", "RequestListPage", "NewIdeaPage" },
                ("btnClasses", "StudentClasses"), ("btnWaitlist", "WaitingListPage"), ("btnOnlineClass", "OnlineClassesPage"), ("btnAttendance", "GPSAttendTabPage"),
                ("btnExams", "FreeExamsPage"), ("btnDiploma", "CertificatesPage"), ("btnMessages", "MessaginPageTab"), ("btnRequest", "RequestListPage"), ("13", "StudentClasses"));
            // The student's menu pages fill positions 2 to 15, so logout is item 16.
            BackAsksThenLogout("StudentMDPage", 16, "0012345678", "1234");
        }

        [Fact]
        public void TeacherShellShowsTheTeachersFiguresAndOpensEachPage()
        {
            var screen = Login("0023456789", "2345");
            Assert.Contains("lblCustomerName Label (tap): رضا کریمی", screen);
            Assert.Contains("CustomerPic Image (tap): " + Url + "/Files/avatar-2.jpg", screen);
            Assert.Contains("lblClassCount Label: 4", screen);
            Assert.Contains("lblSessionCount Label: 2", screen);
            Assert.Contains("lblMsgCount Label: 2", screen);
            // Settings holds these values as strings, so the role and ids are compared as text.
            Assert.Equal(("2", "1", "1"), (Settings.RoleKind, Settings.Company_ID, Settings.Branch_ID));
            Assert.DoesNotContain("تغییر نحوه ورود و شعبه", Do("menu"));
            Do("menu");

            OpensPages("TeacherMDPage",
                new[] { "TeacherClassesPage", "OnlineClassesPage", "TodaySessionsPage", "GPSAttendTabPage", "PaymentsPage", "TeacherTimePage", "MessaginPageTab", "RequestListPage", "NewIdeaPage" },
                ("btnClasses", "TeacherClassesPage"), ("btnOnlineClass", "OnlineClassesPage"), ("btnAttendance", "TodaySessionsPage"), ("btnCheckIn", "GPSAttendTabPage"),
                ("btnSalary", "PaymentsPage"), ("btnMessages", "MessaginPageTab"), ("btnRequest", "RequestListPage"), ("11", "TeacherClassesPage"));
            // The nine teacher menu pages take positions 2 to 10, and logout follows at 11.
            BackAsksThenLogout("TeacherMDPage", 11, "0023456789", "2345");
        }

        [Fact]
        public void StaffShellOpensEachPage()
        {
            Assert.Contains("lblCustomerName Label (tap): مریم حسینی", Login("0034567890", "3456"));
            Assert.Equal(("3", "3"), (Settings.RoleKind, Settings.Customer_ID));
            OpensPages("StaffMDPage", new[] { "PaymentsPage", "GPSAttendTabPage", "MessaginPageTab", "RequestListPage", "NewIdeaPage" },
                ("btnSalary", "PaymentsPage"), ("btnCheckIn", "GPSAttendTabPage"), ("btnMessages", "MessaginPageTab"), ("btnRequest", "RequestListPage"));
            // The five staff menu pages take positions 2 to 6, so logout is item 7.
            BackAsksThenLogout("StaffMDPage", 7, "0034567890", "3456");
        }

        [Fact]
        public void AdminShellShowsTheCompanyAndOpensEachPage()
        {
            Assert.Contains("lblCompanyName Label: آموزشگاه زبان سلمدکس", Login("0045678901", "4567"));
            Assert.Equal(("4", "1", "ریال"), (Settings.RoleKind, Settings.Company_ID, Settings.MoneyUnitText));
            OpensPages("AdminMDPage", new[] { "AllBranchReport", "BranchListPage", "AttendReportPage", "MessaginPageTab" },
                ("btnAllBranch", "AllBranchReport"), ("btnOneBranch", "BranchListPage"));
            // Unlike the other shells, back on the admin dashboard sends the app to the background
            // with no exit question, so BackAsksThenLogout is not used here.
            Assert.Contains("back: the app goes to the background", Do("back"));
            // The four admin menu pages take positions 2 to 5, so logout is item 6. Its "yes"
            // returns to the guest page and clears the token and company.
            Menu(6);
            Assert.StartsWith("MainPage > NavigationPage > MainPageDetail", Do("answer بله"));
            Assert.Equal(("", "0"), (Settings.AccessToken, Settings.Company_ID));
        }

        [Fact]
        public void AvatarAndEditProfileOpenOnlyWhenProfilesMayBeEdited()
        {
            // Before the config change, both the picture and the name open their editors, from the
            // dashboard and from the menu.
            Login("0034567890", "3456");
            Assert.StartsWith("popup: AvatarUploader", Do("tap CustomerPic"));
            Do("back");
            Assert.StartsWith("StaffMDPage > NavigationPage > EditProfile", Do("tap lblCustomerName"));
            Do("back");
            Do("menu");
            Assert.StartsWith("popup: AvatarUploader", Do("tap imgAvatar"));
            Do("back");
            Assert.StartsWith("StaffMDPage > NavigationPage > EditProfile", Do("tap btnEditProfile"));

            // The config key must reach Settings.CanEditProfile on the next login. After that, the
            // same taps leave the current page in front.
            Store.Config["StudentCanEditProfile"] = "0";
            Login("0012345678", "1234");
            Assert.Equal("0", Settings.CanEditProfile);
            Assert.StartsWith("StudentMDPage > NavigationPage > StudentMDPageDetail", Do("tap CustomerPic"));
            Assert.StartsWith("StudentMDPage > NavigationPage > StudentMDPageDetail", Do("tap 4"));
            var menu = Do("menu");
            Assert.DoesNotContain("btnEditProfile", menu);
            // With editing off, the menu's avatar tap opens no popup and keeps the menu page in
            // front.
            Assert.StartsWith("StudentMDPage > StudentMDPageMaster", Do("tap imgAvatar"));
        }
    }
}
