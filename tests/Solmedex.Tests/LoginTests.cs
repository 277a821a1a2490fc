/*
 * Covers the path from app start to a role's shell: refreshing a stored token, logging in, the
 * errors and module switches that stop a login, the SelectBranch page for users with several
 * branches, companies or roles, the password text message, and logging out. Tests read the app's
 * state through Settings and CrossSettings and the server's through Store, whose rows some tests
 * change between steps to turn modules off, add a customer or drop tokens. Modules finds a
 * company's AppModules row, whose role flags are set to "0" to turn a role off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Plugin.Settings;
using Solmedex.Helpers;
using SolmedexApi;
using Xunit;

namespace Solmedex.Tests
{
    public class LoginTests : AppTest
    {
        SolmedexApi.AppModules Modules(long company) => Store.L<SolmedexApi.AppModules>().First(m => m.Company_ID == company);

        [Fact]
        public void StartRefreshesAStoredTokenNearItsExpiry()
        {
            // A token 30 minutes from expiry is close enough that start replaces it in the
            // background, so the loop polls for up to 5 s (50 × 100 ms).
            var soon = DateTime.UtcNow.AddMinutes(30).ToString("o");
            Settings.Password = "2345";
            Start(("Username", "0023456789"), ("AccessToken", "old-token"), ("AccessTokenExpiration", soon));
            for (int i = 0; i < 50 && Settings.AccessToken == "old-token"; i++)
            {
                Thread.Sleep(100);
            }
            // The new token must map to the stored username and last more than a day.
            Assert.Equal("0023456789", Store.UserOf(Settings.AccessToken)?.UserName);
            Assert.True(Settings.AccessTokenExpiration > DateTime.UtcNow.AddDays(1));

            var later = DateTime.UtcNow.AddHours(3).ToString("o");
            // A token 3 hours from expiry is kept; the 300 ms wait gives a refresh time to show if
            // one had started.
            Start(("AccessToken", "kept-token"), ("AccessTokenExpiration", later));
            Thread.Sleep(300);
            Assert.Equal("kept-token", Settings.AccessToken);
        }

        [Fact]
        public void LoginWithPersianDigitsOpensTheStudentShell()
        {
            // Both fields are typed in non-ASCII digits; the asserted username and password show
            // they reach the server and settings as ASCII digits.
            var screen = Login("۰۰۱۲۳۴۵۶۷۸", "١٢٣٤");
            Assert.StartsWith("StudentMDPage > NavigationPage > StudentMDPageDetail", screen);
            Assert.Contains("سارا احمدی", screen);
            Assert.Equal("0012345678", Store.UserOf(Settings.AccessToken)?.UserName);
            Assert.Equal(("1", "1", "1", "1", "1234"), (Settings.Customer_ID, Settings.Company_ID, Settings.Branch_ID, Settings.RoleKind, Settings.Password));
            // Settings.Password holds the password, yet CrossSettings has no value under the
            // "Password" key.
            Assert.Null(CrossSettings.Current.GetValueOrDefault("Password", null));
        }

        [Fact]
        public void LoginErrorsShowTheirMessagesAndStoreNoToken()
        {
            Start();
            Menu(2);
            Do("type EntryPassword 1234");
            Assert.Contains("toast: کد ملی یا نام کاربری را وارد نمایید", Do("tap 3"));
            Do("type EntryNCode 0012345678");
            Do("type EntryPassword ");
            Assert.Contains("toast: رمز خود را وارد نمایید", Do("tap 3"));

            var wrong = Login("0012345678", "9999");
            Assert.Contains("toast: کد ملی یا رمز اشتباه است", wrong);
            Assert.StartsWith("MainPage > NavigationPage > Login", wrong);
            // A wrong password keeps the login page and leaves AccessToken empty.
            Assert.Equal("", Settings.AccessToken);

            // An account whose only role is "Branch" is refused with an alert.
            Store.L<Account>().Add(new Account { UserName = "0101010101", Password = "1111", UserID = Guid.NewGuid(), Roles = new List<string> { "Branch" } });
            Assert.Contains("شما دسترسی به نرم افزار ندارید", Login("0101010101", "1111"));
            Do("answer تایید");

            // A server Version of "3.9" makes login show the update alert, return to the login
            // page and not save the username.
            Store.Config["Version"] = "3.9";
            var outdated = Login("0023456789", "2345");
            Assert.Contains("alert \"اخطار مهم\": لطفا نسخه جدید نرم افزار را دانلود نمایید", outdated);
            Assert.StartsWith("MainPage > NavigationPage > Login", Do("answer تایید"));
            Assert.NotEqual("0023456789", Settings.Username);
        }

        [Fact]
        public void LoginRefusesARoleWhoseModuleIsOff()
        {
            // This account is refused before any flag changes, so its module is already off in the
            // seeded data.
            Assert.Contains("ماٰژول دانشپذیران فعال نمی باشد", Login("0078901234", "7890"));
            Do("answer تایید");

            // With the teacher module off, teachers are refused but staff still reach StaffMDPage,
            // until Personel is off as well.
            Modules(1).Teacher = "0";
            Assert.Contains("ماٰژول اساتید فعال نمی باشد", Login("0023456789", "2345"));
            Do("answer تایید");
            Assert.StartsWith("StaffMDPage", Login("0034567890", "3456"));

            Modules(1).Personel = "0";
            Modules(1).Admin = "0";
            Assert.Contains("ماٰژول پرسنل فعال نمی باشد", Login("0034567890", "3456"));
            Do("answer تایید");
            Assert.Contains("ماٰژول مدیریت فعال نمی باشد", Login("0045678901", "4567"));
            Assert.StartsWith("MainPage > NavigationPage > Login", Do("answer تایید"));
        }

        [Fact]
        public void LoginSendsUsersOfSeveralBranchesCompaniesOrRolesToSelectBranch()
        {
            var branches = Login("0067890123", "6789");
            Assert.StartsWith("MainPage > NavigationPage > SelectBranch", branches);
            Assert.Contains("(1 شعبه مرکزی | 2 شعبه غرب)", branches);
            Assert.DoesNotContain("btnStudent", branches);

            var both = Login("0056789012", "5678");
            Assert.StartsWith("MainPage > NavigationPage > SelectBranch", both);
            Assert.Contains("btnTeacher", both);
            // A user with two roles gets btnTeacher and ShowType "1".
            Assert.Equal("1", Settings.ShowType);

            // Adding a company 2 customer row for this user id turns the teacher's login into a
            // choice of company, with ShowType and Branch_ID "0".
            Store.L<Solmedex.Model.Tables.Pub_Customer>().Add(new Solmedex.Model.Tables.Pub_Customer { Customer_ID = 99, Customer_Company_Ref = 2, Customer_UserID = Guid.Parse("a0000000-0000-0000-0000-000000000002") });
            var companies = Login("0023456789", "2345");
            Assert.StartsWith("MainPage > NavigationPage > SelectBranch", companies);
            Assert.Contains("(1 آموزشگاه زبان سلمدکس | 2 آموزشگاه کامپیوتر نمونه)", companies);
            Assert.Equal(("0", "0"), (Settings.ShowType, Settings.Branch_ID));
        }

        [Fact]
        public void SendPassPageTextsThePasswordToTheUsersMobile()
        {
            Start();
            Menu(2);
            Assert.StartsWith("MainPage > NavigationPage > SendPassPage", Do("tap 4"));
            Do("type EntryNCode ۰۰۱۲۳۴۵۶۷۸");
            Assert.Contains("رمز عبور برای شما ارسال شد", Do("tap 3"));
            Assert.StartsWith("MainPage > NavigationPage > Login", Do("answer تایید"));
            // Exactly one SMS is stored, sent to the account's mobile, with the password in its
            // text.
            var sms = Assert.Single(Store.L<Sms>());
            Assert.Equal("09121234567", sms.Sms_Mobile);
            Assert.Contains("1234", sms.Sms_Text);
        }

        [Fact]
        public void SendPassPageShowsItsErrors()
        {
            Start();
            Menu(2);
            Do("tap 4");
            Assert.Contains("toast: کد ملی را وارد نمایید", Do("tap 3"));
            Do("type EntryNCode 0099999999");
            var unknown = Do("tap 3");
            // An unknown national code gives an error alert, stays on SendPassPage and stores no
            // SMS.
            Assert.Contains("alert \"خطا\": کاربری با این کد ملی و شماره همراه یافت نشد", unknown);
            Assert.StartsWith("MainPage > NavigationPage > SendPassPage", Do("answer تایید"));
            Assert.Empty(Store.L<Sms>());
        }

        [Fact]
        public void SelectBranchOpensTheShellOfTheChosenBranch()
        {
            // A money unit of 1 on company 1 changes the unit text in the credit caption.
            Store.Get<Solmedex.Model.Tables.Pub_Company>(1).Company_MoneyUnit = 1;
            Login("0067890123", "6789");
            Assert.Contains("alert \"خطا\": مرکز یا شعبه انتخاب نشده است", Do("tap 3"));
            Do("answer تایید");
            Do("pick pickerBranch 2");
            var shell = Do("tap 3");
            Assert.StartsWith("StudentMDPage > NavigationPage > StudentMDPageDetail", shell);
            Assert.Contains("lblRegCount Label: 1", shell);
            Assert.Contains("lblCreditCaption Label: اعتبار - تومان", shell);
            // Picker item 2 is branch 2, whose shell shows one registration; menu item 16 reopens
            // SelectBranch, and branch 1 then shows 3.
            Assert.Equal(("1", "2", "1", "1"), (Settings.Company_ID, Settings.Branch_ID, Settings.RoleKind, Settings.CanSwitch));

            var again = Menu(16);
            Assert.StartsWith("StudentMDPage > NavigationPage > SelectBranch \"تغییر نحوه ورود و شعبه\"", again);
            Do("pick pickerBranch 1");
            Assert.Contains("lblRegCount Label: 3", Do("tap 3"));
            Assert.Equal("1", Settings.Branch_ID);

            // an expired token on confirming sends the user to log in again
            Menu(16);
            Do("pick pickerBranch 2");
            Store.Tokens.Clear();
            var screen = Do("tap 3");
            Assert.StartsWith("StudentMDPage > NavigationPage > Login", screen);
            Assert.DoesNotContain("crash:", screen);
        }

        [Fact]
        public void SelectBranchWithBothRolesOpensTheChosenRolesShell()
        {
            Login("0056789012", "5678");
            Store.Get<Solmedex.Model.Tables.Pub_Company>(1).Company_MoneyUnit = 1;
            // The teacher list holds a single branch, and the money unit set after login already
            // shows in MoneyUnitText.
            Assert.Contains("(1 شعبه غرب)", Do("tap btnTeacher"));
            Assert.Equal("تومان", Settings.MoneyUnitText);
            Do("pick pickerBranch 1");
            Assert.StartsWith("TeacherMDPage > NavigationPage > TeacherMDPageDetail", Do("tap 5"));
            // Picker item 1 of that list is branch 2, so the teacher shell opens with RoleKind "2"
            // and Branch_ID "2".
            Assert.Equal(("2", "2"), (Settings.RoleKind, Settings.Branch_ID));

            Modules(1).Student = "0";
            // In the teacher shell, menu item 11 reopens SelectBranch; with the student module off
            // the student pick is refused, and once the module is back on the same pick opens the
            // student shell.
            Menu(11);
            Assert.Contains("(1 شعبه مرکزی)", Do("tap btnStudent"));
            Do("pick pickerBranch 1");
            Assert.Contains("ماٰژول دانشپذیران فعال نمی باشد", Do("tap 5"));
            Do("answer تایید");
            Modules(1).Student = "1";
            Do("back");
            Menu(11);
            Do("pick pickerBranch 1");
            Assert.StartsWith("StudentMDPage > NavigationPage > StudentMDPageDetail", Do("tap 5"));
            Assert.Equal(("1", "1"), (Settings.RoleKind, Settings.Branch_ID));

            // the teacher's shell follows the branch picked now, not the one saved before
            Menu(16);
            Do("tap btnTeacher");
            Do("pick pickerBranch 1");
            Assert.StartsWith("TeacherMDPage > NavigationPage > TeacherMDPageDetail", Do("tap 5"));
        }

        [Fact]
        public void SelectBranchLogoutClearsTheSettings()
        {
            Login("0067890123", "6789");
            // Button 4 asks to confirm the logout; confirming goes back to the guest main page
            // with the token, user and customer ids and CanEditProfile reset.
            Assert.Contains("آیا می خواهید از ناحیه کاربری خارج شوید؟", Do("tap 4"));
            Assert.StartsWith("MainPage > NavigationPage > MainPageDetail", Do("answer بله"));
            Assert.Equal(("", "", "0", "0"), (Settings.AccessToken, Settings.User_ID, Settings.Customer_ID, Settings.CanEditProfile));
        }
    }
}
