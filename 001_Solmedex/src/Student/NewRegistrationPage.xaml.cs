/*
 * Lets a student pick a registration term, department, course group and course, and then lists the
 * matching classes fetched from the API. On the first appearance only, and only with internet
 * access, GetData loads the branch's registration setting. It stops with a message if the current
 * time is outside the registration window, or if the student has debt while debtor registration is
 * blocked. Otherwise it fills the term and department pickers. Picking a department loads course
 * groups, picking a group loads courses, and picking a course loads classes, as a chain of
 * SelectedIndexChanged handlers. Each API step shows the shared loading page and hides it on both
 * success and failure.
 */
using System;
using System.Threading.Tasks;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    public partial class NewRegistrationPage : ContentPage
    {
        /// <summary>
        /// True when the last class query returned no rows. Its setter raises no change
        /// notification, so GetClasses resets BindingContext to make bindings read it again.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        /// <summary>
        /// Registration setting from GetData. It stays null when the API returned none, and GetData
        /// then stops with a message.
        /// </summary>
        Por_RegSetting RegSetting { get; set; }
        /// <summary>
        /// Keeps OnAppearing from reloading everything each time the page reappears, for example
        /// after returning from ClassInfoTab or Login.
        /// </summary>
        bool _firstAppearance = true;
        public NewRegistrationPage()
        {
            InitializeComponent();
            // These three subscriptions form the cascade: setting SelectedIndex to 0 inside one
            // handler raises the next picker's handler, down to the class query.
            pickerDepartment.SelectedIndexChanged += PickerDepartment_SelectedIndexChanged;
            pickerCourseGroup.SelectedIndexChanged += pickerCourseGroup_SelectedIndexChanged;
            pickerCourse.SelectedIndexChanged += pickerCourse_SelectedIndexChanged;
           
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                // Cleared before the network check, so a page first shown offline does not retry
                // on later appearances.
                _firstAppearance = false;
                var network = Connectivity.NetworkAccess;
                if (network == NetworkAccess.Internet)
                {
                    await GetData();
                }
                else
                {
                    var message = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(message);

                }
            }
        }
        /// <summary>
        /// Checks the registration rules first and only then loads the lookup lists. Each early
        /// return hides the loading page itself, because the final hide call is skipped.
        /// </summary>
        async Task GetData()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var apiClient = new ApiBase();
                // Registration settings are looked up per branch only, while departments later
                // also need the company id.
                RegSetting = await apiClient.SelectRegSettingAsync(Settings.Branch_ID);
                if (RegSetting != null)
                {
                    // Example: with a window from 08:00 to 18:00 on the same day, at 19:00 EndDate
                    // is earlier than Now, so the message quoting both bounds is shown and nothing
                    // else loads.
                    if (RegSetting.RegSetting_BeginDate > DateTime.Now || RegSetting.RegSetting_EndDate < DateTime.Now)
                    {
                        lblMessage.Text = "زمان فعال بودن ثبت نام از " + GlobalFunctions.PersianDate(RegSetting.RegSetting_BeginDate) + " ساعت " + RegSetting.RegSetting_BeginDate.ToString("HH:mm") + " تا " + GlobalFunctions.PersianDate(RegSetting.RegSetting_EndDate) + " ساعت " + RegSetting.RegSetting_EndDate.ToString("HH:mm") + " می باشد.";
                        pnlMessage.BackgroundColor = Color.FromHex("#ef9a9a");
                        pnlMessage.IsVisible = true;
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        return;
                    }
                    // Debt is queried only when the setting blocks debtors; otherwise no debt
                    // request is made.
                    if (RegSetting.RegSetting_PreventDebtorRegister)
                    {
                        var apiStudent = new ApiStudent();
                        CustomerDebtDemand debt = await apiStudent.GetStudentDebtDemandAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
                        // Any positive Result blocks registration; zero or a negative value lets
                        // loading continue.
                        if (debt.Result > 0)
                        {
                            lblMessage.Text = "شما به علت داشتن بدهی قادر به ثبت نام نیستید. لطفا پس از پرداخت بدهی مجدد به این فرم مراجعه فرمایید";
                            pnlMessage.BackgroundColor = Color.FromHex("#ef9a9a");
                            pnlMessage.IsVisible = true;
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                            return;
                        }
                    }
                }
                else
                {
                    lblMessage.Text = "تنظیمات پیش ثبت نام یافت نشد لطفا با شعبه تماس بگیرید";
                    pnlMessage.IsVisible = true;
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    return;
                }
                var depatments = await apiClient.SelectAllDepartmentAsync(Settings.Company_ID, Settings.Branch_ID);
                pickerDepartment.ItemsSource = depatments;

                var terms = await apiClient.SelectAllRegTermAsync(Settings.Branch_ID);
                pickerTerm.ItemsSource = terms;
                // The term is selected before the department so that a term is already set when
                // the cascade reaches the course handler's all-pickers check.
                if (terms.Count > 0)
                {
                    pickerTerm.SelectedIndex = 0;
                }
                if (depatments.Count > 0)
                {
                    // Selecting index 0 raises PickerDepartment_SelectedIndexChanged, which loads
                    // course groups and continues the chain.
                    pickerDepartment.SelectedIndex = 0;
                }
                else
                {
                    // With no departments the cascade never runs, so the lower pickers are emptied
                    // here to drop earlier choices.
                    pickerCourseGroup.ItemsSource = null;
                    pickerCourse.ItemsSource = null;
                }
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // An unauthorized response is recognised only by "401" appearing in the exception
                // text; it pushes the Login page onto the stack, and any other error shows a short
                // toast.
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                }
            }
        }
        private async void PickerDepartment_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped when the selection is cleared, so emptying the department list makes no
            // request.
            if (pickerDepartment.SelectedItem != null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    var apiClient = new ApiBase();
                    // The selected item is cast to Pub_Department, and its id is sent as a string.
                    var depId = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                    var courseGroups = await apiClient.SelectAllCourseGroupAsync(Settings.Company_ID, Settings.Branch_ID, depId);
                    pickerCourseGroup.ItemsSource = courseGroups;
                    if (courseGroups.Count > 0)
                    {
                        // Raises pickerCourseGroup_SelectedIndexChanged, which loads the courses
                        // for this group.
                        pickerCourseGroup.SelectedIndex = 0;
                    }
                    else
                    {
                        // When there are no groups, the course picker is cleared here too, because
                        // the group handler will not run to refresh it.
                        pickerCourseGroup.ItemsSource = null;
                        pickerCourse.ItemsSource = null;
                    }

                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    if (ex.Message.Contains("401"))
                    {
                        await Navigation.PushAsync(new Login());
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                    }
                }
            }
        }
        private async void pickerCourseGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pickerCourseGroup.SelectedItem != null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    // The department selection is read again here because the course query is
                    // filtered by both department and group.
                    var depId = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                    var cgId = (pickerCourseGroup.SelectedItem as Edu_CourseGroup).CourseGroup_ID.ToString();
                    var apiClient = new ApiBase();
                    // Passes the "Waiting" literal as the last filter argument together with the
                    // company, branch, department and group ids.
                    var courses = await apiClient.SelectAllCourseAsync(Settings.Company_ID, Settings.Branch_ID, depId, cgId, "Waiting");
                    pickerCourse.ItemsSource = courses;
                    if (courses.Count > 0)
                    {
                        // Raises pickerCourse_SelectedIndexChanged, which may load classes.
                        pickerCourse.SelectedIndex = 0;
                    }
                    else
                    {
                        pickerCourse.ItemsSource = null;
                    }
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    if (ex.Message.Contains("401"))
                    {
                        await Navigation.PushAsync(new Login());
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                    }
                }
            }
        }
        private async void pickerCourse_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Every picker must have a selection, so the class query is skipped while any of them
            // is empty or cleared.
            if (pickerCourse.SelectedItem != null && pickerTerm.SelectedItem != null && pickerDepartment.SelectedItem != null && pickerCourseGroup.SelectedItem != null)
            {
                await GetClasses();
            }
        }
        /// <summary>
        /// Builds the class query from all four picker selections, fills the list, and refreshes
        /// the footer binding.
        /// </summary>
        private async Task GetClasses()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var depId = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                var cgId = (pickerCourseGroup.SelectedItem as Edu_CourseGroup).CourseGroup_ID.ToString();
                var cid = (pickerCourse.SelectedItem as Edu_Course).Course_ID.ToString();
                // For the term, the referenced term id (RegistrationTerm_Term_Ref) is sent, not
                // the registration term's own id.
                var tid = (pickerTerm.SelectedItem as Por_RegistrationTerm).RegistrationTerm_Term_Ref.ToString();
                var apiClient = new ApiBase();
                var classes = await apiClient.SelectAllClassesAsync(Settings.Branch_ID, depId, tid, cgId, cid);
                ClassesListView.ItemsSource = classes;
                // Zero classes makes the footer visible; one or more hides it.
                FooterIsVisible = classes.Count == 0;
                // Setting the context to null and back to this makes every binding re-read
                // FooterIsVisible.
                BindingContext = null;
                BindingContext = this;

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }
        private async void Handle_Tapped(object sender, EventArgs e)
        {
            // Reads the class id from the text of the label named lblClassID inside the tapped
            // Frame, then opens ClassInfoTab with that id.
            var clsID = ((sender as Frame).FindByName("lblClassID") as Label).Text;
            await Navigation.PushAsync(new ClassInfoTab(clsID));
        }
    }
}
