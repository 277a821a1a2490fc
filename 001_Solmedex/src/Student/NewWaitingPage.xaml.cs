/*
 * Shows a form for adding the signed-in student to a course waiting list, and registers them on
 * it. On its first appearance the page loads the branch's wait setting and stops with a red
 * message if the current time is outside the setting's window or the student owes a debt.
 * Otherwise it fills the department and term pickers. Choosing a department loads its course
 * groups, choosing a group loads its courses, and choosing a course fills the detail labels. The
 * register button builds an Edu_WaitingList from the current selections and the stored
 * WaitSetting, posts it, and opens a payment or info page with the id the server returns.
 */
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewWaitingPage : ContentPage
    {
        /// <summary>
        /// Set by GetData and read later by BtnReg_Clicked for WaitSetting_StudentOK. When GetData
        /// stops early, the pickers are never given items, so BtnReg_Clicked returns at its first
        /// check before it reaches this field.
        /// </summary>
        private Model.Tables.Por_WaitSetting WaitSetting { get; set; }
        /// <summary>
        /// Keeps the load to one run. OnAppearing fires again when the user comes back from a
        /// pushed page (login, description, payment), and a reload would reset the picker
        /// selections.
        /// </summary>
        private bool _firstAppearance = true;
        public NewWaitingPage()
        {
            InitializeComponent();
            // These three handlers form a cascade. Setting SelectedIndex in code raises
            // SelectedIndexChanged, so selecting the first department loads groups, which selects
            // the first group, which loads courses, which fills the labels.
            pickerDepartment.SelectedIndexChanged += PickerDepartment_SelectedIndexChanged;
            pickerCourseGroup.SelectedIndexChanged += pickerCourseGroup_SelectedIndexChanged;
            pickerCourse.SelectedIndexChanged += pickerCourse_SelectedIndexChanged;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                // The connectivity check runs only on the first appearance. If the device is
                // offline then, the flag is already false, so later appearances do not retry the
                // load.
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    await GetData();
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<Solmedex.IMessage>().ShortTime(messsge);
                }
            }
        }
        private async Task GetData()
        {
            try
            {
                // The loading page is initialised before it is shown. Each return path below hides
                // it again so it is not left covering the page.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiBase apiBase = new ApiBase();
                WaitSetting = await apiBase.SelectWaitSettingAsync(Settings.Branch_ID);
                if (WaitSetting != null)
                {
                    // Registration is open only when BeginDate <= now <= EndDate. For example, a
                    // window from 08:00 to 20:00 on the same day, checked at 21:00, fails the
                    // EndDate test and shows the window in Persian dates with HH:mm times.
                    if (WaitSetting.WaitSetting_BeginDate > DateTime.Now || WaitSetting.WaitSetting_EndDate < DateTime.Now)
                    {
                        lblMessage.Text = "زمان فعال بودن پیش ثبت نام از " + GlobalFunctions.PersianDate(WaitSetting.WaitSetting_BeginDate) + " ساعت " + WaitSetting.WaitSetting_BeginDate.ToString("HH:mm") + " تا " + GlobalFunctions.PersianDate(WaitSetting.WaitSetting_EndDate) + " ساعت " + WaitSetting.WaitSetting_EndDate.ToString("HH:mm") + " می باشد.";
                        pnlMessage.BackgroundColor = Color.FromHex("#ef9a9a");
                        pnlMessage.IsVisible = true;
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        return;
                    }
                    // The debt lookup runs only when the setting asks for it. It needs the
                    // customer id and access token, and any positive debt.Result blocks the form.
                    if (WaitSetting.WaitSetting_PreventDebtor)
                    {
                        ApiStudent apiStudent = new ApiStudent();
                        Model.Views.CustomerDebtDemand debt = await apiStudent.GetStudentDebtDemandAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
                        if (debt.Result > 0)
                        {
                            lblMessage.Text = "شما به علت داشتن بدهی قادر به پیش ثبت نام نیستید. لطفا پس از پرداخت بدهی مجدد به این فرم مراجعه فرمایید";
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

                // Departments and terms are loaded only after both checks have passed.
                List<Pub_Department> depatments = await apiBase.SelectAllDepartmentAsync(Settings.Company_ID, Settings.Branch_ID);
                pickerDepartment.ItemsSource = depatments;

                List<Por_WaitingTerm> terms = await apiBase.SelectAllWaitingTermAsync(Settings.Branch_ID);
                pickerTerm.ItemsSource = terms;
                // The term picker has no handler, so selecting its first item only sets a default
                // value.
                if (terms.Count > 0)
                {
                    pickerTerm.SelectedIndex = 0;
                }

                if (depatments.Count > 0)
                {
                    // Because this selection fires PickerDepartment_SelectedIndexChanged, the
                    // course-group load starts from here.
                    pickerDepartment.SelectedIndex = 0;
                }
                else
                {
                    // With no departments the cascade never fires, so the dependent pickers are
                    // cleared here instead.
                    pickerCourseGroup.ItemsSource = null;
                    pickerCourse.ItemsSource = null;
                }

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // An authorisation failure is recognised only by "401" appearing in the exception
                // message. In that case the login page is pushed in place of the generic error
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
        /// <summary>
        /// Loads the course groups for the selected department. The null check skips events raised
        /// when the item source is replaced or cleared.
        /// </summary>
        async void PickerDepartment_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pickerDepartment.SelectedItem != null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    ApiBase apiBase = new ApiBase();
                    string depId = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                    List<Edu_CourseGroup> courseGroups = await apiBase.SelectAllCourseGroupAsync(Settings.Company_ID, Settings.Branch_ID, depId);
                    pickerCourseGroup.ItemsSource = courseGroups;
                    if (courseGroups.Count > 0)
                    {
                        pickerCourseGroup.SelectedIndex = 0;
                    }
                    else
                    {
                        // When the department has no groups, the group handler will not fire, so
                        // the course picker is cleared here as well.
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
        /// <summary>
        /// Needs both the department and the group selection. The literal "Waiting" is passed
        /// through unchanged to SelectAllCourseAsync as its last argument.
        /// </summary>
        private async void pickerCourseGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pickerCourseGroup.SelectedItem != null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    string depId = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                    string cgId = (pickerCourseGroup.SelectedItem as Edu_CourseGroup).CourseGroup_ID.ToString();
                    ApiBase apiBase = new ApiBase();
                    List<Edu_Course> courses = await apiBase.SelectAllCourseAsync(Settings.Company_ID, Settings.Branch_ID, depId, cgId,"Waiting");
                    pickerCourse.ItemsSource = courses;
                    if (courses.Count > 0)
                    {
                        pickerCourse.SelectedIndex = 0;
                    }
                    else
                    {
                        // Clearing the source leaves the course picker with no selection, so
                        // pickerCourse_SelectedIndexChanged does not update the labels.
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

        /// <summary>
        /// Copies the chosen course's fields into the labels without any server call. The money
        /// amounts use "N0", which gives digit grouping and no decimals, so 1500000 shows as
        /// "1,500,000" in a culture that groups digits with commas.
        /// </summary>
        private void pickerCourse_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pickerCourse.SelectedItem != null)
            {
                try
                {
                    Edu_Course model = pickerCourse.SelectedItem as Edu_Course;
                    lblCourseName.Text = model.Course_Name;
                    lblCourseLName.Text = model.Course_LName;
                    lblCourseSalary.Text = model.Course_Salary.ToString("N0");
                    lblSessionSalary.Text = model.Course_SalaryPerSession.ToString("N0");
                    lblSessionCount.Text = model.Course_SessionCount.ToString();
                    lblDuration.Text = model.Course_Duration.ToString();
                    lblMinPayment.Text = model.Course_ForceSalary.ToString("N0");
                }
                catch (Exception ex)
                {
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Opens the course's Course_Description as HTML in ViewHtmlData, titled with the course
        /// name. A null or empty description shows a toast instead of opening the page.
        /// </summary>
        private async void BtnDesc_Clicked(object sender, EventArgs e)
        {
            if (pickerCourse.SelectedItem != null)
            {
                try
                {
                    Edu_Course course = pickerCourse.SelectedItem as Edu_Course;
                    string html = course.Course_Description;
                    string title = "دوره: " + course.Course_Name;
                    if (!string.IsNullOrEmpty(html))
                    {
                        await Navigation.PushAsync(new Views.ViewHtmlData(title, html));
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().ShortTime("شرح و سرفصل تعریف نشده است");
                    }
                }
                catch (Exception ex)
                {
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Checks department, term and course in that order, showing the first one that is missing.
        /// Only after that does it ask for confirmation before any network call.
        /// </summary>
        private async void BtnReg_Clicked(object sender, EventArgs e)
        {
            if (pickerDepartment.SelectedItem == null)
            {
                await DisplayAlert("خطا", "دپارتمان را انتخاب نمایید", "تایید");
                return;
            }
            if (pickerTerm.SelectedItem == null)
            {
                await DisplayAlert("خطا", "ترم را انتخاب نمایید", "تایید");
                return;
            }
            if (pickerCourse.SelectedItem == null)
            {
                await DisplayAlert("خطا", "دوره را انتخاب نمایید", "تایید");
                return;
            }
            bool result = await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر");
            if (!result) return;
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                long depId = (pickerDepartment.SelectedItem as Pub_Department).Department_ID;
                // The term reference stored is WaitingTerm_Term_Ref taken from the waiting-term
                // row.
                long termId = (pickerTerm.SelectedItem as Por_WaitingTerm).WaitingTerm_Term_Ref;
                Edu_Course course = pickerCourse.SelectedItem as Edu_Course;
                // The branch and student ids are parsed from the Settings strings with long.Parse,
                // so a non-numeric value throws and lands in the catch below. The course's salary
                // and session values are copied into the record, and its approval flag comes from
                // WaitSetting_StudentOK.
                Edu_WaitingList waitingList = new Edu_WaitingList
                {
                    WaitingList_Branch_Ref = long.Parse(Settings.Branch_ID),
                    WaitingList_Student_Ref = long.Parse(Settings.Customer_ID),
                    WaitingList_Course_Ref = course.Course_ID,
                    WaitingList_ClassType_Ref = null,
                    WaitingList_Description = "",
                    WaitingList_Department_Ref = depId,
                    WaitingList_Term_Ref = termId,
                    WaitingList_Salary = course.Course_Salary,
                    WaitingList_SessionSalary = course.Course_SalaryPerSession,
                    WaitingList_SessionCount = course.Course_SessionCount,
                    WaitingList_Date = DateTime.Now,
                    WaitingList_RegDate = DateTime.Now,
                    WaitingList_Referral = 0,
                    WaitingList_Registered = false,
                    WaitingList_Canceled = false,
                    WaitingList_Ok = WaitSetting.WaitSetting_StudentOK
                };
                ApiStudent apiStudent = new ApiStudent();
                HttpResponseMessage response = await apiStudent.InsertWaitingAsync(Settings.Customer_ID, waitingList, Settings.AccessToken);
                // The loading page is hidden before either branch opens a dialog.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (response.IsSuccessStatusCode)
                {
                    // The body is read by blocking on .Result. Backslashes are removed and
                    // surrounding double quotes trimmed, so a body of "57" becomes 57 before it is
                    // used as the id.
                    string retWaitID = response.Content.ReadAsStringAsync().Result;
                    retWaitID = retWaitID.Replace("\\", "").Trim(new Char[] { '"' });
                    // Choosing the accept button opens CreditPaymentPage with the id and "wait".
                    // Choosing the other button opens WaitinglistInfo with the id and false.
                    bool ret = await DisplayAlert("پیام", "پیش ثبت نام شما بصورت موقت و تایید نشده ثبت شد. جهت تایید خودکار حداقل شهریه را پرداخت نمایید", "پرداخت", "تایید");
                    if (ret)
                    {
                        await Navigation.PushAsync(new CreditPaymentPage(retWaitID, "wait"));
                    }
                    else
                    {
                        await Navigation.PushAsync(new WaitinglistInfo(retWaitID, false));
                    }
                }
                else
                {
                    // On a failed status, the body is cleaned the same way and shown as the
                    // message text.
                    string msg = response.Content.ReadAsStringAsync().Result;
                    msg = msg.Replace("\\", "").Trim(new Char[] { '"' });
                    await DisplayAlert("پیام", msg, "تایید");
                }
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this catch does not look for "401". It always shows
                // the toast with the exception message appended.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }
        }
    }
}
