/*
 * Loads a class session's attendance sheet, lets the teacher cycle each student's status, and
 * sends the sheet back to the server. On first appearance, GetClassStudents fetches the session's
 * saved attendance records and the class's registrations, then merges them into MyAttendanceList
 * with one row per registered student. Handle_Clicked steps a row's status through
 * changeStatusValue. btnSave_clicked rebuilds server records from MyAttendanceList, and
 * btnConfirm_Clicked sends the teacher's yes or no for the session. Every handler reads the
 * session from BindingContext, so the page must be given a ClassSessions before it appears.
 */
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    public partial class AttendancePage : ContentPage
    {
        /// <summary>
        /// Raw attendance records already stored for this session. They are read only while
        /// building MyAttendanceList.
        /// </summary>
        private List<Solmedex.Model.Views.Attendance> AttendanceList { set; get; }
        /// <summary>
        /// Every registration in the class. This list decides which rows appear, so a student with
        /// no attendance record still gets a row.
        /// </summary>
        private List<Solmedex.Model.Views.Registration> StudentsList { set; get; }

        /// <summary>
        /// One merged row per registered student, and the list bound to AttendanceListView. It
        /// stays null until a load succeeds, which btnSave_clicked checks before saving.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Solmedex.Model.MyAttendance> MyAttendanceList { get; private set; }

        /// <summary>
        /// Limits loading to the first appearance of this page instance, so returning to the page
        /// keeps any edits not yet saved.
        /// </summary>
        private bool _firstAppearance = true;

        public AttendancePage()
        {
            InitializeComponent();

            // Tapping a row only clears the selection so no row stays highlighted. Status changes
            // come from the row's button through Handle_Clicked.
            AttendanceListView.ItemTapped += (sender, e) =>
            {
                if (e.Item == null) return;

                if (sender is ListView)
                {
                    ((ListView)sender).SelectedItem = null;
                }
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_firstAppearance)
            {
                // Cleared before the await, so an appearance that happens while the load is
                // running does not start a second load.
                _firstAppearance = false;

                var connection = Connectivity.NetworkAccess;

                if (connection == NetworkAccess.Internet)
                {
                    await GetClassStudents((this.BindingContext as Solmedex.Model.Views.ClassSessions).ClassSessions_Class_Ref.ToString(), (this.BindingContext as Solmedex.Model.Views.ClassSessions).ClassSessions_ID.ToString());

                    // Only a warning: a future-dated session still loads, but btnSave_clicked
                    // repeats this comparison and refuses to save. Comparing with today's date
                    // lets a session dated today pass.
                    if ((this.BindingContext as Solmedex.Model.Views.ClassSessions).ClassSessions_Date > DateTime.Now.Date)
                    {
                        DependencyService.Get<IMessage>().ShortTime("شما مجاز به ثبت در تاریخ جاری و قبل از آن می باشید");
                    }
                }
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        /// <summary>
        /// Fetches the session's attendance records and then the class registrations, one after the
        /// other. It merges them by registration id and binds the result. Any failure hides the
        /// loading page, then either opens Login (when the exception message contains 401) or shows
        /// a generic error, and MyAttendanceList keeps its previous value.
        /// </summary>
        private async Task GetClassStudents(string clsID, string sessionId)
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher apiTeacher = new ApiTeacher();

                AttendanceList = await apiTeacher.SelectAttendanceListAsync(clsID, sessionId, Settings.AccessToken);

                StudentsList = await apiTeacher.SelectAllRegistrationAsync(clsID, Settings.AccessToken);

                MyAttendanceList = new System.Collections.ObjectModel.ObservableCollection<Solmedex.Model.MyAttendance>();

                if (StudentsList.Count > 0)
                {
                    foreach (var item in StudentsList)
                    {
                        // Pairs each student with the first record that has a matching
                        // registration ref. A student with no record gets a blank Attendance, so
                        // its status starts at the numeric default 0, which counts as unmarked.
                        Solmedex.Model.Views.Attendance attendance = AttendanceList.FirstOrDefault(x => x.Attendance_Registration_Ref == item.Registration_ID);

                        if (attendance == null)
                        {
                            attendance = new Model.Views.Attendance();
                        }

                        MyAttendance myAttendance = new MyAttendance
                        {
                            Registration_ID = item.Registration_ID,
                            Student_Code = item.Student_Code,
                            Student_NCode = item.Student_NCode,
                            Student_FName = item.Student_FName,
                            Student_LName = item.Student_LName,
                            Student_Picture = item.Student_Picture,
                            Attendance_ID = attendance.Attendance_ID,
                            Attendance_Status = attendance.Attendance_Status,
                            Attendance_Deferment = attendance.Attendance_Deferment,
                            Attendance_Description = attendance.Attendance_Description,
                            Attendance_SmallDesc = attendance.Attendance_SmallDesc
                        };

                        MyAttendanceList.Add(myAttendance);
                    }
                }

                // Binding is posted to the UI thread because this code can resume on a thread
                // other than the UI thread after the awaits.
                Device.BeginInvokeOnMainThread(() =>
                {
                    AttendanceListView.ItemsSource = MyAttendanceList;
                });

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

        /// <summary>
        /// Moves the tapped row's status to the next value. Reassigning the row's slot raises a
        /// Replace change on the ObservableCollection, so the ListView redraws the row even when
        /// the slot already holds the same instance.
        /// </summary>
        private void Handle_Clicked(object sender, EventArgs e)
        {
            MyAttendance at = (sender as Button).CommandParameter as MyAttendance;

            // Example: a row at 3 becomes 0, the unmarked value, so repeated taps cycle 0, 1, 2,
            // 3, 0.
            int status = at.Attendance_Status;

            byte newStatus = 0;

            newStatus = changeStatusValue(status);

            at.Attendance_Status = newStatus;

            MyAttendance myAttend = MyAttendanceList.FirstOrDefault(x => x.Registration_ID == at.Registration_ID);

            if (myAttend != null)
            {
                int index = MyAttendanceList.IndexOf(myAttend);

                MyAttendanceList[index] = at;
            }
        }

        private async void btnConfirm_Clicked(object sender, EventArgs e)
        {
            bool result = await DisplayAlert("اخطار", "آیا برگزاری جلسه را تایید می نمایید؟", "بله", "خیر");
            // Answering no still calls the server, with 0, so this button can also withdraw a
            // confirmation.
            string confirm = (result == true) ? "1" : "0";

            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher apiTeacher = new ApiTeacher();

                var response = await apiTeacher.SessionConfirmAsync((this.BindingContext as Solmedex.Model.Views.ClassSessions).ClassSessions_ID.ToString(), confirm, Settings.AccessToken);

                // The local flag changes only after the server accepts the request. It then holds
                // the dialog answer.
                if (response.IsSuccessStatusCode)
                {
                    (this.BindingContext as Solmedex.Model.Views.ClassSessions).ClassSessions_TeacherConfirmed = result;

                    Solmedex.Model.Views.ClassSessions temp = this.BindingContext as Solmedex.Model.Views.ClassSessions;
                    // Setting the context to null and then back makes every binding read the
                    // session again, so the changed TeacherConfirmed value shows on screen.
                    this.BindingContext = null;
                    this.BindingContext = temp;
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("عملیات مورد نظر متاسفانه به علت بروز خطا انجام نشد"); ;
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
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است"); ;
                }
            }
        }

        /// <summary>
        /// Saves the whole sheet after a chain of guards: internet access, a session date not in
        /// the future, a loaded list, every row marked, and a final yes. Each failed guard shows a
        /// message and returns without calling the server.
        /// </summary>
        private async void btnSave_clicked(object sender, EventArgs e)
        {
            var connection = Connectivity.NetworkAccess;

            if (connection != NetworkAccess.Internet)
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);

                return;
            }

            if ((this.BindingContext as Solmedex.Model.Views.ClassSessions).ClassSessions_Date > DateTime.Now.Date)
            {
                await DisplayAlert("خطا", "شما مجاز به ثبت حضور و غیاب در تاریخ جاری و قبل از آن می باشید", "تایید");
                return;
            }

            // If the first load failed, this loads the list now and returns, so the teacher must
            // mark the rows and tap Save again.
            if (MyAttendanceList == null)
            {
                await GetClassStudents((this.BindingContext as Solmedex.Model.Views.ClassSessions).ClassSessions_Class_Ref.ToString(), (this.BindingContext as Solmedex.Model.Views.ClassSessions).ClassSessions_ID.ToString());
                return;
            }

            bool allChecked = true;

            foreach (MyAttendance myAttend in MyAttendanceList)
            {
                // Status 0 is the unmarked value, so one row still at 0 blocks the whole save.
                if (myAttend.Attendance_Status == 0)
                {
                    allChecked = false;
                    break;
                }
            }

            if (!allChecked)
            {
                await DisplayAlert("خطا", "لطفا وضعیت همه دانشپذیران را مشخص نمایید", "تایید");
                return;
            }

            bool result = await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر");
            if (result)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                    ApiTeacher apiTeacher = new ApiTeacher();

                    List<Edu_Attendance> attList = new List<Edu_Attendance>();

                    foreach (MyAttendance myAttend in MyAttendanceList)
                    {
                        // Students who had no stored record carry the Attendance_ID of a fresh
                        // Attendance. Null texts become empty strings before they are sent.
                        Edu_Attendance att = new Edu_Attendance
                        {
                            Attendance_ID = myAttend.Attendance_ID,
                            Attendance_ClassSessions_Ref = (this.BindingContext as Solmedex.Model.Views.ClassSessions).ClassSessions_ID,
                            Attendance_Status = myAttend.Attendance_Status,
                            Attendance_Deferment = myAttend.Attendance_Deferment ?? "",
                            Attendance_Description = myAttend.Attendance_Description ?? "",
                            Attendance_Registration_Ref = myAttend.Registration_ID,
                            Attendance_SmallDesc = myAttend.Attendance_SmallDesc ?? ""
                        };

                        attList.Add(att);
                    }

                    // The server receives the records as one JSON array string, not as typed
                    // objects.
                    string list = JArray.FromObject(attList).ToString();

                    var response = await apiTeacher.SaveAttendanceAsync(list, Settings.AccessToken);

                    DependencyService.Get<ILodingPageService>().HideLoadingPage();

                    if (response.IsSuccessStatusCode)
                    {
                        string msg = response.Content.ReadAsStringAsync().Result;
                        // The body arrives as a JSON string literal. Removing backslashes and the
                        // outer quotes turns "\"Saved\"" into Saved before it is shown.
                        msg = msg.Replace("\\", "").Trim(new char[] { '"' });

                        await DisplayAlert("پیام", msg, "تایید");
                    }
                    else
                    {
                        string msg = response.Content.ReadAsStringAsync().Result;
                        msg = msg.Replace("\\", "").Trim(new char[] { '"' });
                        await DisplayAlert("خطا", msg, "تایید");
                    }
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
        }

        /// <summary>
        /// Gives the next value in the cycle 0, 1, 2, 3, 0. Any other input falls through the
        /// switch and returns 0, for example 7 becomes 0.
        /// </summary>
        private byte changeStatusValue(int status)
        {
            byte newStatus = 0;

            switch (status)
            {
                case 0:
                    newStatus = 1;
                    break;
                case 1:
                    newStatus = 2;
                    break;
                case 2:
                    newStatus = 3;
                    break;
                case 3:
                    newStatus = 0;
                    break;
            }

            return newStatus;
        }
    }
}
