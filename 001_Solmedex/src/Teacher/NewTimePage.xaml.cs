/*
 * Lets the user create a new teacher date range or edit an existing one, in a popup that returns
 * its outcome to the caller. A caller awaits Show, which stores an existing record in
 * BindingContext, creates the TaskCompletionSource and pushes the popup; OnAppearing then copies
 * that record's dates into the fields, which switches the page into edit mode. The date taps and
 * clear buttons keep BeginDate/EndDate and their display entries in step. Saving inserts or
 * updates through ApiTeacher and completes the task with the record's id, while cancelling
 * completes it with an empty dictionary.
 */
using System;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using Solmedex.Views;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;

namespace Solmedex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewTimePage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// The selected dates; null means not chosen yet, and saving is refused until both have a
        /// value.
        /// </summary>
        DateTime? BeginDate, EndDate;
        /// <summary>
        /// Created by Show and completed by save or cancel, which resumes Show's caller; null when
        /// the page was pushed without Show, hence the null-conditional calls.
        /// </summary>
        TaskCompletionSource<Dictionary<bool, long>> _tcs = null;
        /// <summary>
        /// Null in create mode; set from BindingContext in edit mode, and it decides whether saving
        /// inserts or updates.
        /// </summary>
        Edu_TeacherTime teacherTime = null;
        public NewTimePage()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Show sets BindingContext before pushing the page, so it is already present here when a
        /// record is being edited.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext != null)
            {
                teacherTime = BindingContext as Edu_TeacherTime;
                BeginDate = teacherTime.TeacherTime_BeginDate;
                EndDate = teacherTime.TeacherTime_EndDate;

                // The entries show the record's Persian-calendar strings, while the DateTime
                // fields keep the values that are sent to the server.
                entBeginDate.Text = teacherTime.TeacherTime_FaBeginDate;
                entEndDate.Text = teacherTime.TeacherTime_FaEndDate;
            }
        }

        /// <summary>
        /// Clears both the value and its display, so the next tap opens the picker with no initial
        /// date.
        /// </summary>
        void btnClearBeginDate_Clicked(object sender, EventArgs e)
        {
            BeginDate = null;
            entBeginDate.Text = "";
        }

        void btnClearEndDate_Clicked(object sender, EventArgs e)
        {
            EndDate = null;
            entEndDate.Text = "";
        }

        /// <summary>
        /// Both date rows share this handler, and the sender tells which entry and which field to
        /// update; any other sender leaves without action.
        /// </summary>
        async void TapDatePicker_Tapped(object sender, EventArgs e)
        {
            Entry entryDate = null;
            if (sender == stackBDate)
            {
                entryDate = entBeginDate;
            }
            if (sender == stackEDate)
            {
                entryDate = entEndDate;
            }
            if (entryDate == null) return;
            // When the entry already holds a date, its Persian text is converted back to a
            // DateTime so the picker opens on that date; otherwise the picker opens with no
            // initial value.
            if (entryDate.Text != "" && entryDate.Text != null)
            {
                string date = entryDate.Text;
                var bdate = GlobalFunctions.ConvertPersianDate(date);
                MyDatePicker myDatePicker = new MyDatePicker(bdate);
                var result = await myDatePicker.Show();
                // The return above guarantees the sender is one of the two rows, so anything that
                // is not the begin row is the end row.
                if (sender == stackBDate)
                {
                    BeginDate = result;
                }
                else
                {
                    EndDate = result;
                }
                entryDate.Text = GlobalFunctions.PersianDate(result);
            }
            else
            {
                MyDatePicker myDatePicker = new MyDatePicker(null);
                var result = await myDatePicker.Show();
                if (sender == stackBDate)
                {
                    BeginDate = result;
                }
                else
                {
                    EndDate = result;
                }
                entryDate.Text = GlobalFunctions.PersianDate(result);
            }
        }

        /// <summary>
        /// Save handler: validates that both dates are set, then inserts when teacherTime is null
        /// or updates it otherwise, and finally completes Show's task with a dictionary holding the
        /// single key true mapped to the record id.
        /// </summary>
        async void Button_Clicked(object sender, System.EventArgs e)
        {
            if (!BeginDate.HasValue || !EndDate.HasValue)
            {
                await DisplayAlert("خطا", "لطفا تاریخ ها را وارد نمایید", "تایید");
                return;
            }

            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiTeacher apiTeacher = new ApiTeacher();
                if (teacherTime == null)
                {
                    // A new record is sent with id 0, and its teacher reference is the current
                    // user's Customer_ID, which must parse as a long.
                    Edu_TeacherTime time = new Edu_TeacherTime()
                    {
                        TeacherTime_ID = 0,
                        TeacherTime_BeginDate = BeginDate.Value,
                        TeacherTime_EndDate = EndDate.Value,
                        TeacherTime_Teacher_Ref = long.Parse(Settings.Customer_ID)
                    };
                    var response = await apiTeacher.InsertTeacherTimeAsync(time, Settings.AccessToken);
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    if (response.IsSuccessStatusCode)
                    {
                        // The body holds the new id as a JSON string, so backslashes and
                        // surrounding quotes are removed before parsing; for example "\"42\""
                        // becomes 42.
                        var newId = long.Parse(response.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"'));
                        Dictionary<bool, long> dic = new Dictionary<bool, long>();
                        dic.Add(true, newId);
                        await DisplayAlert("پیام", "بازه تاریخی با موفقیت ثبت شد", "تایید");
                        // The caller is resumed before the popup is removed, and it receives the
                        // new id.
                        _tcs?.SetResult(dic);
                        await PopupNavigation.Instance.PopAsync();
                    }
                    else
                    {
                        // A failed insert shows the server's message after the same quote and
                        // backslash stripping, and the popup stays open so the user can retry.
                        var msg = response.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"');
                        await DisplayAlert("خطا", msg, "تایید");
                        return;
                    }
                }
                else
                {

                    Edu_TeacherTime time = new Edu_TeacherTime()
                    {
                        TeacherTime_ID = teacherTime.TeacherTime_ID,
                        TeacherTime_BeginDate = BeginDate.Value,
                        TeacherTime_EndDate = EndDate.Value,
                        TeacherTime_Teacher_Ref = teacherTime.TeacherTime_Teacher_Ref
                    };

                    var response = await apiTeacher.UpdateTeacherTimeAsync(time, Settings.AccessToken);
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // The update call returns a string, and only "1" counts as success; any other
                    // text shows a generic error and keeps the popup open.
                    if (response == "1")
                    {
                        Dictionary<bool, long> dic = new Dictionary<bool, long>();
                        dic.Add(true, teacherTime.TeacherTime_ID);
                        await DisplayAlert("پیام", "بازه تاریخی با موفقیت ثبت شد", "تایید");
                        _tcs?.SetResult(dic);
                        await PopupNavigation.Instance.PopAsync();
                    }
                    else
                    {
                        await DisplayAlert("خطا", "متاسفانه بازه تاریخی ثبت نشد", "تایید");
                    }
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // An authorization failure is detected only by "401" in the exception message and
                // sends the user to the login page.
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Cancel: an empty dictionary has no true key, which tells the caller nothing was saved.
        /// </summary>
        async void Button_Clicked_1(object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
            _tcs?.SetResult(new Dictionary<bool, long>());
        }

        /// <summary>
        /// Passing null opens the page in create mode; a record opens it in edit mode. The returned
        /// task finishes only when save succeeds or cancel is pressed.
        /// </summary>
        public async Task<Dictionary<bool, long>> Show(Edu_TeacherTime teacherTime)
        {
            if (teacherTime != null)
            {
                BindingContext = teacherTime;
            }
            _tcs = new TaskCompletionSource<Dictionary<bool, long>>();
            await PopupNavigation.Instance.PushAsync(this);
            return await _tcs.Task;
        }
    }
}
