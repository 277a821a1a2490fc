/*
 * Lets a signed-in user pick a company and one of its branches, then replaces the app's main page
 * with a student, teacher or staff master-detail page. Each time the page appears it loads the
 * user's companies and selects the first one. It then fills appModules with that company's
 * enabled-module flags, fills the branch picker, and stores the company's money unit in Settings.
 * When Settings.ShowType is "1", a type selector is shown, and its two tap handlers set
 * SelectedType and reload branches of kind "1" or "2". Confirming stores Company_ID and Branch_ID,
 * asks the server whether the customer teaches in that branch, checks the module flags, fetches
 * the profile-edit permission and sets RoleKind before navigating. A server failure whose message
 * contains "401" pushes the login page; other failures show a toast.
 */
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Services;
using Solmedex.Student;
using Solmedex.Teacher;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectBranch : ContentPage
	{

        /// <summary>
        /// Module flags for the company currently in the picker, reassigned by GetCompanyBranches
        /// and by both tap handlers. Handle_Clicked reads its Student, Teacher and Personel values,
        /// where "0" means the module is off.
        /// </summary>
        AppModules appModules;

        /// <summary>
        /// 1 means the student type and 2 the teacher type; it is read only when ShowType is "1".
        /// The default of 1 matches the first load, which asks for branches of kind "1".
        /// </summary>
        int SelectedType = 1;

        /// <summary>
        /// Handle_Clicked overwrites this with the server's answer before reading it; true leads to
        /// the teacher page, false to the staff page.
        /// </summary>
        bool IsTeacher = true;

		public SelectBranch ()
		{
			InitializeComponent ();
            // Binds the XAML against the page itself.
            BindingContext = this;

            // Writes CanSwitch = "1" to shared settings on every construction of this page.
            Solmedex.Helpers.Settings.CanSwitch = "1";
        }

        /// <summary>
        /// Runs on every appearance, so the company and branch lists are fetched again and the
        /// company picker is reset to the first entry whenever the page is shown again.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Only the exact value "1" shows the type selector. Any other value, including empty,
            // hides it, and the confirm handlers then route by the Roles setting instead of
            // SelectedType.
            if (Solmedex.Helpers.Settings.ShowType == "1")
            {
                gridType.IsVisible = true;
            }
            else
            {
                gridType.IsVisible = false;
            }
            // Errors inside GetCompanyBranches are caught there, so this await does not throw into
            // the async void handler.
            await GetCompanyBranches();
        }

        /// <summary>
        /// Shorter confirm path with no module or teacher checks. When roles decide, Company or
        /// Branch and Admin only show an alert. Teacher is checked before Student, so a user with
        /// both roles goes to the teacher page. If no role matches, the ids are still saved but
        /// nothing else happens.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Both pickers need a selection before their items are cast to Pub_Company and
            // Pub_Branch below.
            if (pickerCompany.SelectedItem == null || pickerBranch.SelectedItem == null)
            {
                await DisplayAlert("خطا", "مرکز یا شعبه انتخاب نشده است", "تایید");
                return;
            }

            // The ids go to shared settings before the destination page is built.
            Solmedex.Helpers.Settings.Company_ID = (pickerCompany.SelectedItem as Pub_Company).Company_ID.ToString();
            Solmedex.Helpers.Settings.Branch_ID = (pickerBranch.SelectedItem as Pub_Branch).Branch_ID.ToString();

            if (Solmedex.Helpers.Settings.ShowType == "1")
            {
                if (SelectedType == 1)
                {
                    //StudentMDPage
                    Solmedex.Helpers.Settings.RoleKind = "1";
                    // Assigning MainPage replaces the whole navigation stack rather than pushing
                    // onto it, so there is no way back to this page.
                    App.Current.MainPage = new Student.StudentMDPage();
                }
                else
                {
                    //TeacherMDPage
                    Solmedex.Helpers.Settings.RoleKind = "2";
                    App.Current.MainPage = new TeacherMDPage();
                }
            }
            else
            {
                if (Solmedex.Helpers.Settings.Roles.Contains("Company") || Solmedex.Helpers.Settings.Roles.Contains("Branch"))
                {
                    await DisplayAlert("error", "Comming soon!", "ok");
                }
                else if (Solmedex.Helpers.Settings.Roles.Contains("Admin"))
                {
                    await DisplayAlert("error", "Comming soon!", "ok");
                }
                else if (Solmedex.Helpers.Settings.Roles.Contains("Teacher"))
                {
                    //TeacherMDPage
                    Solmedex.Helpers.Settings.RoleKind = "2";
                    App.Current.MainPage = new TeacherMDPage();
                }
                else if (Solmedex.Helpers.Settings.Roles.Contains("Student"))
                {
                    //StudentMDPage
                    Solmedex.Helpers.Settings.RoleKind = "1";
                    App.Current.MainPage = new Student.StudentMDPage();
                }
            }
        }

        /// <summary>
        /// Student-type tap: highlights btnStudent and resets btnTeacher. It then reloads, for the
        /// company now in the picker, the module flags, the branches of kind "1" and the money
        /// unit. Replacing ItemsSource drops any earlier branch selection, so the user must pick a
        /// branch again.
        /// </summary>
        private async void Handle_Tapped(object sender, EventArgs e)
        {
            SelectedType = 1;

            btnStudent.BackgroundColor = Color.FromHex("#80cbc4");
            btnTeacher.BackgroundColor = Color.White;
            try
            {
                // The loading page is shown before the three server calls and hidden on both the
                // success path and the catch path.
                Xamarin.Forms.DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                Xamarin.Forms.DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiCustomer apiCustomer = new ApiCustomer();
                ApiUsers apiUsers = new ApiUsers();

                // With no company selected, this line throws, and the catch below shows the
                // general error toast.
                long companyID = (pickerCompany.SelectedItem as Pub_Company).Company_ID;
                appModules = await apiUsers.SelectModulesAsync(companyID.ToString(), Solmedex.Helpers.Settings.AccessToken);
                var branches = await apiCustomer.SelectAllCustomerBranchWithKindAsync(Solmedex.Helpers.Settings.Username, companyID, Solmedex.Helpers.Settings.AccessToken, "1");
                pickerBranch.ItemsSource = branches;

                ApiBase apiBase = new ApiBase();
                string moneyUnit = await apiBase.GetCompanyMoneyUnitAsync(companyID.ToString());
                Solmedex.Helpers.Settings.MoneyUnit = moneyUnit;
                // "0" selects the first currency label; any other value, including null, selects
                // the second.
                Solmedex.Helpers.Settings.MoneyUnitText = moneyUnit == "0" ? "ریال" : "تومان";

                Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // A 401 is recognised only by the text "401" in the exception message. It pushes
                // Login onto the navigation stack instead of replacing MainPage.
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    Xamarin.Forms.DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        /// <summary>
        /// Teacher-type tap: the same sequence as Handle_Tapped, but it sets SelectedType to 2,
        /// highlights btnTeacher and requests branches of kind "2".
        /// </summary>
        private async void Handle_Tapped_1(object sender, EventArgs e)
        {
            SelectedType = 2;

            btnTeacher.BackgroundColor = Color.FromHex("#80cbc4");
            btnStudent.BackgroundColor = Color.White;
            try
            {
                Xamarin.Forms.DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                Xamarin.Forms.DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiCustomer apiCustomer = new ApiCustomer();
                ApiUsers apiUsers = new ApiUsers();

                long companyID = (pickerCompany.SelectedItem as Pub_Company).Company_ID;
                appModules = await apiUsers.SelectModulesAsync(companyID.ToString(), Solmedex.Helpers.Settings.AccessToken);
                var branches = await apiCustomer.SelectAllCustomerBranchWithKindAsync(Solmedex.Helpers.Settings.Username, companyID, Solmedex.Helpers.Settings.AccessToken, "2");
                pickerBranch.ItemsSource = branches;

                ApiBase apiBase = new ApiBase();
                string moneyUnit = await apiBase.GetCompanyMoneyUnitAsync(companyID.ToString());
                Solmedex.Helpers.Settings.MoneyUnit = moneyUnit;
                Solmedex.Helpers.Settings.MoneyUnitText = moneyUnit == "0" ? "ریال" : "تومان";

                Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    Xamarin.Forms.DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        /// <summary>
        /// Called from OnAppearing. It fetches the companies for Settings.User_ID and, when at
        /// least one exists, selects index 0 and loads that company's modules, branches and money
        /// unit. With an empty list, only the empty company list is bound and the rest is skipped.
        /// </summary>
        async System.Threading.Tasks.Task GetCompanyBranches()
        {
            try
            {
                Xamarin.Forms.DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                Xamarin.Forms.DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiCustomer apiCustomer = new ApiCustomer();
                ApiUsers apiUsers = new ApiUsers();

                var company = await apiCustomer.SelectCustomerCompanyAsync(Solmedex.Helpers.Settings.User_ID, Solmedex.Helpers.Settings.AccessToken);
                pickerCompany.ItemsSource = company;
                if (company.Count > 0)
                {
                    // Selecting the first company here and reusing its id below keeps the branch
                    // list, modules and money unit in step with the company shown.
                    pickerCompany.SelectedIndex = 0;
                    long companyID = company[0].Company_ID;
                    appModules = await apiUsers.SelectModulesAsync(companyID.ToString(), Solmedex.Helpers.Settings.AccessToken);
                    // With the type selector visible, branches are filtered by kind "1" to match
                    // the default SelectedType of 1. Otherwise the branch list is requested
                    // without a kind.
                    if (Solmedex.Helpers.Settings.ShowType == "1")
                    {
                        var branches = await apiCustomer.SelectAllCustomerBranchWithKindAsync(Solmedex.Helpers.Settings.Username, companyID, Solmedex.Helpers.Settings.AccessToken, "1");
                        pickerBranch.ItemsSource = branches;
                    }
                    else
                    {
                        var branches = await apiCustomer.SelectAllCustomerBranchAsync(Solmedex.Helpers.Settings.Username, companyID, Solmedex.Helpers.Settings.AccessToken);
                        pickerBranch.ItemsSource = branches;
                    }
                    ApiBase apiBase = new ApiBase();
                    string moneyUnit = await apiBase.GetCompanyMoneyUnitAsync(companyID.ToString());
                    Solmedex.Helpers.Settings.MoneyUnit = moneyUnit;
                    Solmedex.Helpers.Settings.MoneyUnitText = moneyUnit == "0" ? "ریال" : "تومان";
                }
                Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    Xamarin.Forms.DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        private void PickerCompany_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Full confirm path. The steps run in order: check both pickers, save the ids, ask for
        /// teacher status, then route. If the teacher-status call fails, the handler returns
        /// without navigating, and the new Company_ID and Branch_ID stay saved.
        /// </summary>
        private async void Handle_Clicked(object sender, EventArgs e)
        {
            if (pickerCompany.SelectedItem == null || pickerBranch.SelectedItem == null)
            {
                await DisplayAlert("خطا", "مرکز یا شعبه انتخاب نشده است", "تایید");
                return;
            }

            Solmedex.Helpers.Settings.Company_ID = (pickerCompany.SelectedItem as Pub_Company).Company_ID.ToString();
            Solmedex.Helpers.Settings.Branch_ID = (pickerBranch.SelectedItem as Pub_Branch).Branch_ID.ToString();
            try
            {
                // This call must come after the ids are saved, because it passes the Branch_ID
                // just stored together with Customer_ID.
                IsTeacher = await new ApiCustomer().isCustomerTeacherAsync(Solmedex.Helpers.Settings.Branch_ID, Solmedex.Helpers.Settings.Customer_ID, Solmedex.Helpers.Settings.AccessToken);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    Xamarin.Forms.DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
                // Stops here so that no navigation happens with a stale IsTeacher value.
                return;
            }

            if (Solmedex.Helpers.Settings.ShowType == "1")
            {
                if (SelectedType == 1)
                {
                    // Only the string "0" blocks entry; any other value, including null, counts as
                    // enabled.
                    if (appModules.Student == "0")
                    {
                        await DisplayAlert("پیام", "ماٰژول دانشپذیران فعال نمی باشد", "تایید");
                        return;
                    }

                    //Get Students access status
                    try
                    {
                        // A failure while fetching the permission only hides the loader.
                        // CanEditProfile keeps its previous value, and navigation to the student
                        // page still goes ahead.
                        Xamarin.Forms.DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                        Xamarin.Forms.DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                        ApiUsers apiUsers = new ApiUsers();
                        Solmedex.Helpers.Settings.CanEditProfile = await apiUsers.StudentCanEditProfileAsync();

                        Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    }
                    catch (Exception ex)
                    {
                        Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    }
                    //StudentMDPage
                    Solmedex.Helpers.Settings.RoleKind = "1";
                    App.Current.MainPage = new Student.StudentMDPage();
                }
                else
                {
                    // For the teacher type, the server's IsTeacher answer splits the path: true
                    // checks the Teacher module and sets RoleKind "2", false checks the Personel
                    // module and sets RoleKind "3".
                    if (IsTeacher)
                    {
                        if (appModules.Teacher == "0")
                        {
                            await DisplayAlert("پیام", "ماٰژول اساتید فعال نمی باشد", "تایید");
                            return;
                        }

                        //Get Teachers access status
                        try
                        {
                            // As on the student path, a failed permission fetch is swallowed and
                            // navigation still follows.
                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                            ApiUsers apiUsers = new ApiUsers();
                            Solmedex.Helpers.Settings.CanEditProfile = await apiUsers.TeacherCanEditProfileAsync();

                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        }
                        catch (Exception ex)
                        {
                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        }
                        //TeacherMDPage
                        Solmedex.Helpers.Settings.RoleKind = "2";
                        App.Current.MainPage = new TeacherMDPage();
                    }
                    else
                    {
                        if (appModules.Personel == "0")
                        {
                            await DisplayAlert("پیام", "ماٰژول پرسنل فعال نمی باشد", "تایید");
                            return;
                        }

                        //Get Staffs access status
                        try
                        {
                            // The staff permission fetch follows the same pattern: on failure it
                            // only hides the loader.
                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                            ApiUsers apiUsers = new ApiUsers();
                            Solmedex.Helpers.Settings.CanEditProfile = await apiUsers.PersonelCanEditProfileAsync();

                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        }
                        catch (Exception ex)
                        {
                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        }
                        //StaffMDPage
                        Solmedex.Helpers.Settings.RoleKind = "3";
                        // RoleKind values used in this class: "1" for student, "2" for teacher,
                        // "3" for staff.
                        App.Current.MainPage = new Staff.StaffMDPage();
                    }

                    
                }
            }
            else
            {
                // When roles decide, the Teacher role is checked first and then split by
                // IsTeacher, the same as the teacher type above. The Student role is used only
                // when Teacher is absent. Any other role set ends the handler without navigation
                // or message.
                if (Solmedex.Helpers.Settings.Roles.Contains("Teacher"))
                {
                    if (IsTeacher)
                    {
                        if (appModules.Teacher == "0")
                        {
                            await DisplayAlert("پیام", "ماٰژول اساتید فعال نمی باشد", "تایید");
                            return;
                        }

                        //Get Teachers access status
                        try
                        {
                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                            ApiUsers apiUsers = new ApiUsers();
                            Solmedex.Helpers.Settings.CanEditProfile = await apiUsers.TeacherCanEditProfileAsync();

                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        }
                        catch (Exception ex)
                        {
                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        }
                        //TeacherMDPage
                        Solmedex.Helpers.Settings.RoleKind = "2";
                        App.Current.MainPage = new TeacherMDPage();
                    }
                    else
                    {
                        if (appModules.Personel == "0")
                        {
                            await DisplayAlert("پیام", "ماٰژول پرسنل فعال نمی باشد", "تایید");
                            return;
                        }

                        //Get Staffs access status
                        try
                        {
                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                            ApiUsers apiUsers = new ApiUsers();
                            Solmedex.Helpers.Settings.CanEditProfile = await apiUsers.PersonelCanEditProfileAsync();

                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        }
                        catch (Exception ex)
                        {
                            Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        }
                        //StaffMDPage
                        Solmedex.Helpers.Settings.RoleKind = "3";
                        App.Current.MainPage = new Staff.StaffMDPage();
                    }

                    
                }
                else if (Solmedex.Helpers.Settings.Roles.Contains("Student"))
                {
                    // Same check as the student-type path: a Student flag of "0" stops with an
                    // alert.
                    if (appModules.Student == "0")
                    {
                        await DisplayAlert("پیام", "ماٰژول دانشپذیران فعال نمی باشد", "تایید");
                        return;
                    }

                    //Get Students access status
                    try
                    {
                        // Once more a failed permission fetch does not block navigation.
                        Xamarin.Forms.DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                        Xamarin.Forms.DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                        ApiUsers apiUsers = new ApiUsers();
                        Solmedex.Helpers.Settings.CanEditProfile = await apiUsers.StudentCanEditProfileAsync();

                        Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    }
                    catch (Exception ex)
                    {
                        Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    }
                    //StudentMDPage
                    Solmedex.Helpers.Settings.RoleKind = "1";
                    App.Current.MainPage = new Student.StudentMDPage();
                }
            }
        }

        /// <summary>
        /// Signs out after the yes/no alert; result is true only when the first button is chosen.
        /// User_ID, AccessToken and Password are set to empty strings, while Customer_ID,
        /// Branch_ID, Company_ID and CanEditProfile are set to "0". Username, Roles, ShowType and
        /// RoleKind are not changed here.
        /// </summary>
        private async void Button2_Clicked(object sender, EventArgs e)
        {
            bool result = await DisplayAlert("اخطار", "آیا می خواهید از ناحیه کاربری خارج شوید؟", "بله", "خیر");
            if (result)
            {
                Solmedex.Helpers.Settings.User_ID = "";
                Solmedex.Helpers.Settings.AccessToken = "";
                Solmedex.Helpers.Settings.Customer_ID = "0";
                Solmedex.Helpers.Settings.Password = "";
                Solmedex.Helpers.Settings.Branch_ID = "0";
                Solmedex.Helpers.Settings.Company_ID = "0";
                Solmedex.Helpers.Settings.CanEditProfile = "0";
                // Replacing MainPage discards this page and its stack.
                App.Current.MainPage = new MainPage();
            }
        }
    }
}
