/*
 * Runs sign-in. It checks the input, converts digits, and checks the network and the app version
 * against the server. It then logs in and reads the JSON token response. On success it stores the
 * credentials and roles in Settings and routes the user by role, checking Admin first, then
 * Teacher plus Student, then Teacher, then Student. A user with more than one company or branch
 * goes to SelectBranch. Otherwise the company, branch, money unit and role kind are stored, and
 * the app's main page is replaced with that role's master-detail page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;
using Solmedex.Services;
using Solmedex.Helpers;
using Xamarin.Essentials;
using Solmedex.Model;
using System.Collections.Generic;
using Solmedex.Admin;
using Solmedex.Student;
using Newtonsoft.Json.Linq;
using static Xamarin.Essentials.Platform;
using Solmedex.Staff;
using Solmedex.Teacher;

namespace Solmedex
{
    public partial class Login : ContentPage
    {
        /// <summary>
        /// The page binds to itself. iOS gets a 20-unit top inset, and other platforms get none.
        /// </summary>
        public Login ()
		{
			InitializeComponent ();

            lblVersion.Text = $"Solmedex {ApiBase.AppVersion}";
            BindingContext = this;

            if ( Device.RuntimePlatform == "iOS" )
            {
                Padding = new Thickness(0, 20, 0, 0);
            }
            else
            {
                Padding = new Thickness(0, 0, 0, 0);
            }
        }

        private async void Button_Clicked ( object sender, EventArgs e )
        {
            // The empty checks run on the raw text, so whitespace-only input passes here. Only the
            // username is trimmed later.
            if ( string.IsNullOrEmpty(EntryNCode.Text) )
            {
                DependencyService.Get<IMessage>().ShortTime("کد ملی یا نام کاربری را وارد نمایید");
                return;
            }
            if ( string.IsNullOrEmpty(EntryPassword.Text) )
            {
                DependencyService.Get<IMessage>().ShortTime("رمز خود را وارد نمایید");
                return;
            }

            // Both values pass through PersianArabicNumberToEnglish, and the server only sees the
            // converted text.
            string nCode = GlobalFunctions.PersianArabicNumberToEnglish(EntryNCode.Text);
            string pass = GlobalFunctions.PersianArabicNumberToEnglish(EntryPassword.Text);


            var current = Connectivity.NetworkAccess;
            if ( current == NetworkAccess.Internet )
            {
                // Connection to internet is available


                Settings.CanSwitch = "0";
                // Both flags are reset on every attempt. ShowType is set to "1" again only on the
                // Teacher-plus-Student path.
                Settings.ShowType = "0";

                // After this point, each branch that ends the attempt hides the loading page again
                // before alerting or navigating.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                var apiUsers = new ApiUsers();
                var apiBase = new ApiBase();
                #region Check Version

                // Any difference in version blocks login, not only an older one. This call sits
                // outside the try block below, so that catch does not handle its exceptions.
                string NewVersion = await apiBase.GetVersionAsync();

                if ( ApiBase.AppVersion != NewVersion )
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();

                    await DisplayAlert("اخطار مهم", "لطفا نسخه جدید نرم افزار را دانلود نمایید", "تایید");

                    return;
                }
                #endregion


                // The username is trimmed, but the password is sent as entered after digit
                // conversion.
                var username = nCode.Trim();

                try
                {
                    string response = await apiUsers.LoginAsync(username, pass);

                    if ( !string.IsNullOrEmpty(response) )
                    {
                        // A JSON object response deserializes to a JObject, which allows the typed
                        // Value<T> reads below.
                        JObject jwtDynamic = JsonConvert.DeserializeObject<dynamic>(response);

                        string accessToken = jwtDynamic.Value<string>("access_token");

                        if ( !string.IsNullOrEmpty(accessToken) )
                        {
                            // all user access
                            string user_id = jwtDynamic.Value<string>("User_ID");
                            long customer_id = jwtDynamic.Value<long>("Customer_ID");
                            // "roles" holds a JSON array inside a string, so it is parsed a second
                            // time. For example, "[\"Teacher\",\"Student\"]" becomes two entries
                            // and is stored as "Teacher,Student".
                            string rolesJson = jwtDynamic.Value<string>("roles");


                            List<string> roles = JsonConvert.DeserializeObject<List<string>>(rolesJson);

                            // The credentials are saved before any module or role check. They stay
                            // stored even when a later branch stops with an alert.
                            Settings.AccessToken = accessToken;
                            Settings.Username = username;
                            Settings.Password = pass;
                            Settings.Customer_ID = customer_id.ToString();
                            Settings.User_ID = user_id;
                            Settings.Roles = string.Join(",", roles.ToArray());

                            // The company count is fetched for every role, but only the
                            // Teacher-only and Student-only branches use it.
                            int CompanyCount = await apiUsers.getUserCompanyCountAsync(user_id, accessToken);
                            int BranchCount = 0;


                            // The order of these branches matters. A user with Admin plus any
                            // other role always gets the admin page. A Teacher-plus-Student user
                            // always goes to SelectBranch, whatever their counts.
                            if ( roles.Contains("Admin") )
                            {
                                var apiAdmin = new ApiAdmin();
                                // The admin's company is looked up by username, unlike the other
                                // roles, which use user_id.
                                long companyID = await apiAdmin.GetAdminCompanyIDAsync(Settings.Username, Settings.AccessToken);

                                AppModules appModules = await apiUsers.SelectModulesAsync(companyID.ToString(), Settings.AccessToken);

                                // A module flag of "0" means the module is disabled. At this
                                // return, Company_ID has not been written yet.
                                if ( appModules.Admin == "0" )
                                {
                                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                    await DisplayAlert("پیام", "ماٰژول مدیریت فعال نمی باشد", "تایید");

                                    return;
                                }


                                Settings.Company_ID = companyID.ToString();
                                string moneyUnit = await apiBase.GetCompanyMoneyUnitAsync(companyID.ToString());
                                Settings.MoneyUnit = moneyUnit;
                                // A money unit of "0" shows as rial, and any other value shows as
                                // toman.
                                Settings.MoneyUnitText = moneyUnit == "0" ? "ریال" : "تومان";

                                // RoleKind codes set in this method are 4 for admin, 2 for
                                // teacher, 3 for staff and 1 for student.
                                Settings.RoleKind = "4";

                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                // The whole main page is replaced rather than pushed, so there is
                                // no back step to this login page.
                                App.Current.MainPage = new AdminMDPage();

                            }
                            else if ( roles.Contains("Teacher") && roles.Contains("Student") )
                            {
                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                Settings.ShowType = "1";
                                await Navigation.PushAsync(new SelectBranch());
                            }
                            else if ( roles.Contains("Teacher") )
                            {
                                // Exactly one company, or zero, goes on to the branch lookup. More
                                // than one hands the choice to SelectBranch.
                                if ( CompanyCount > 1 )
                                {
                                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                    await Navigation.PushAsync(new SelectBranch());
                                    return;

                                }

                                long companyID = await apiUsers.getUserCompanyIDAsync(user_id, accessToken);



                                // Branches are counted within the single company found above. With
                                // more than one, the user again picks on SelectBranch.
                                BranchCount = await apiUsers.getUserBranchCountAsync(user_id, companyID, accessToken);

                                if ( BranchCount > 1 )
                                {
                                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                    await Navigation.PushAsync(new SelectBranch());
                                    return;
                                }

                                // The modules are fetched here, but they are only checked after
                                // the server says whether the user is a teacher at the branch.
                                AppModules appModules = await apiUsers.SelectModulesAsync(companyID.ToString(), Settings.AccessToken);

                                long branchID = await apiUsers.getUserBranchIDAsync(user_id, companyID, accessToken);

                                // Company, branch, money unit and RoleKind "2" are saved before
                                // the module check below. They stay set even if that check rejects
                                // the user.
                                Settings.Company_ID = companyID.ToString();
                                Settings.Branch_ID = branchID.ToString();
                                string moneyUnit = await apiBase.GetCompanyMoneyUnitAsync(companyID.ToString());
                                Settings.MoneyUnit = moneyUnit;
                                Settings.MoneyUnitText = moneyUnit == "0" ? "ریال" : "تومان";
                                Settings.RoleKind = "2";


                                ApiCustomer apiCustomer = new ApiCustomer();

                                // The server decides, for this branch and customer, whether the
                                // user is a teacher or other personnel. Both the edit-profile
                                // permission and the destination page depend on this answer.
                                bool isTeacher = await apiCustomer.isCustomerTeacherAsync(branchID.ToString()
                               , customer_id.ToString(), Settings.AccessToken);



                                if ( isTeacher )
                                {
                                    Settings.CanEditProfile = await apiUsers.TeacherCanEditProfileAsync();
                                }
                                else
                                {
                                    Settings.CanEditProfile = await apiUsers.PersonelCanEditProfileAsync();
                                }


                                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                                if ( isTeacher )
                                {
                                    if ( appModules.Teacher == "0" )
                                    {
                                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                        await DisplayAlert("پیام", "ماٰژول اساتید فعال نمی باشد", "تایید");

                                        return;
                                    }
                                    App.Current.MainPage = new TeacherMDPage();
                                }
                                else
                                {
                                    if ( appModules.Personel == "0" )
                                    {
                                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                        await DisplayAlert("پیام", "ماٰژول پرسنل فعال نمی باشد", "تایید");

                                        return;
                                    }
                                    // A non-teacher replaces the earlier RoleKind "2" with "3"
                                    // only once the Personel module is confirmed active.
                                    Settings.RoleKind = "3";

                                    App.Current.MainPage = new StaffMDPage();
                                }

                            }
                            else if ( roles.Contains("Student") )
                            {
                                // This path mirrors the Teacher path in a different order. The
                                // edit-profile permission is fetched first, and the module is
                                // checked before the branch ID is requested.
                                if ( CompanyCount > 1 )
                                {
                                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                    await Navigation.PushAsync(new SelectBranch());
                                    return;

                                }

                                Settings.CanEditProfile = await apiUsers.StudentCanEditProfileAsync();

                                long companyID = await apiUsers.getUserCompanyIDAsync(user_id, accessToken);

                                BranchCount = await apiUsers.getUserBranchCountAsync(user_id, companyID, accessToken);

                                if ( BranchCount > 1 )
                                {
                                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                    await Navigation.PushAsync(new SelectBranch());
                                    return;
                                }

                                AppModules appModules = await apiUsers.SelectModulesAsync(companyID.ToString(), Settings.AccessToken);

                                if ( appModules.Student == "0" )
                                {
                                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                    await DisplayAlert("پیام", "ماٰژول دانشپذیران فعال نمی باشد", "تایید");

                                    return;
                                }

                                long branchID = await apiUsers.getUserBranchIDAsync(user_id, companyID, accessToken);

                                Settings.Company_ID = companyID.ToString();
                                Settings.Branch_ID = branchID.ToString();
                                string moneyUnit = await apiBase.GetCompanyMoneyUnitAsync(companyID.ToString());
                                Settings.MoneyUnit = moneyUnit;
                                Settings.MoneyUnitText = moneyUnit == "0" ? "ریال" : "تومان";
                                // For students, Settings is written only after the module check
                                // has passed.
                                Settings.RoleKind = "1";


                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                App.Current.MainPage = new StudentMDPage();

                            }
                            else
                            {
                                // A token with none of the known roles is refused. The token and
                                // credentials saved above stay in Settings.
                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                await DisplayAlert("خطا", "شما دسترسی به نرم افزار ندارید لطفا با ما تماس بگیرید", "تایید");

                                return;
                            }

                        }
                        else
                        {
                            // A response with no access_token gets the same wrong-credentials
                            // message as an empty response.
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                            string messsge = "کد ملی یا رمز اشتباه است";
                            DependencyService.Get<IMessage>().ShortTime(messsge);
                        }
                    }
                    else
                    {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        string messsge = "کد ملی یا رمز اشتباه است";
                        DependencyService.Get<IMessage>().ShortTime(messsge);
                    }

                }
                catch ( Exception ex )
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // The exception text is appended directly to the message, with no separator.
                    string messsge = "متاسفانه خطایی رخ داده است" + ex.Message;
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }



            }
            else
            {
                // Connection to internet is not available
                string messsge = "اینترنت شما قطع است";
                // The loading page was never shown on this path, so there is nothing to hide.
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }
        }

        private async void Handle_Clicked ( object sender, EventArgs e )
        {
            // Forgotten-password flow: SendPassPage is pushed onto the navigation stack above this
            // page.
            await Navigation.PushAsync(new SendPassPage());

        }

    }
}
