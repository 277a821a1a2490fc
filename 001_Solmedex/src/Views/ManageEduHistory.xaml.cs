/*
 * Shows a popup form for creating or editing one education history entry and returns whether it
 * was saved. When it appears, it fetches the existing record by ID if one was given. The date rows
 * open a date picker and write the chosen date back into their entries as Persian-calendar text.
 * Save reads every entry into a Pub_EducationHistory and posts it with the access token. Show
 * pushes the page and awaits a TaskCompletionSource, which the save handler completes with true
 * and the cancel handler with false.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Solmedex.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    public partial class ManageEduHistory : PopupPage
    {
        /// <summary>
        /// Zero means a new record: the parameterless constructor leaves it at 0, so OnAppearing
        /// loads nothing and the save sends ID 0. A nonzero value from the other constructor
        /// selects an existing record to load and overwrite.
        /// </summary>
        public long EducationHistory_ID { get; private set; }
        /// <summary>
        /// Hold the DateTime last picked for each date, and are reset to null by the clear buttons.
        /// The saved record takes its dates from the entry texts, not from these fields.
        /// </summary>
        private DateTime? BeginDate, EndDate;

        /// <summary>
        /// Created by Show and completed by the save or cancel handler. It is null until Show runs,
        /// so those handlers use ?. and still work when the page is pushed without Show.
        /// </summary>
        private TaskCompletionSource<bool> _tcs = null;

        public ManageEduHistory()
        {
            InitializeComponent();
        }
        public ManageEduHistory(long ID)
        {
            InitializeComponent();
            EducationHistory_ID = ID;
        }
        /// <summary>
        /// Runs each time the popup appears. Without internet access it only shows a short message;
        /// with access it fetches the record, and only when an ID was supplied.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            NetworkAccess accessType = Connectivity.NetworkAccess;
            if (accessType == NetworkAccess.Internet)
            {
                if (EducationHistory_ID != 0)
                    await getEducationHistory();
            }
            else
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }
        }
        /// <summary>
        /// Copies the server's copy of the record into the entries. The loading overlay is hidden
        /// on both the normal and the exception path, so a failure cannot leave it on screen.
        /// </summary>
        private async Task getEducationHistory()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                if (EducationHistory_ID != 0)
                {
                    Services.ApiCustomer apiCustomer = new Services.ApiCustomer();
                    var history = await apiCustomer.SelectEducationHistoryAsync(EducationHistory_ID.ToString(), Settings.AccessToken);
                    // A null result leaves every entry unchanged, so the form stays blank.
                    if (history != null)
                    {
                        entCourse.Text = history.EducationHistory_Course;
                        entUniversity.Text = history.EducationHistory_University;
                        entTeacher.Text = history.EducationHistory_Teacher;
                        entScore.Text = history.EducationHistory_Score;
                        entBeginDate.Text = history.EducationHistory_BeginDate;
                        entEndDate.Text = history.EducationHistory_EndDate;
                        entDiploma.Text = history.EducationHistory_Diploma;
                        entDuration.Text = history.EducationHistory_Duration;
                    }
                }
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // An expired or rejected token is recognised only by "401" in the exception
                // message. In that case the user is sent to the login page instead of being shown
                // the error.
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
        private void btnClearBeginDate_Clicked(object sender, EventArgs e)
        {
            this.BeginDate = null;
            entBeginDate.Text = "";
        }
        private void btnClearEndDate_Clicked(object sender, EventArgs e)
        {
            this.EndDate = null;
            entEndDate.Text = "";
        }
        /// <summary>
        /// One tap handler serves both date rows. The sender picks the target entry, and a sender
        /// that is neither row returns without doing anything.
        /// </summary>
        private async void TapDatePicker_Tapped(object sender, EventArgs e)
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
            // When the entry already holds a date, that Persian-calendar text is converted back to
            // a DateTime to seed the picker. An empty or null entry opens the picker with null.
            if (entryDate.Text != "" && entryDate.Text != null)
            {
                String date = entryDate.Text;
                DateTime bdate = GlobalFunctions.ConvertPersianDate(date);
                MyDatePicker myDatePicker = new MyDatePicker(bdate);
                DateTime res = await myDatePicker.Show();
                // Because of the early return above, reaching the else branch means the sender was
                // stackEDate.
                if (sender == stackBDate)
                {
                    this.BeginDate = res;
                }
                else
                {
                    this.EndDate = res;
                }
                // This Persian-calendar text is what Button_Clicked later sends as the date.
                entryDate.Text = GlobalFunctions.PersianDate(res);
            }
            else
            {
                MyDatePicker myDatePicker = new MyDatePicker(null);
                DateTime res = await myDatePicker.Show();
                if (sender == stackBDate)
                {
                    this.BeginDate = res;
                }
                else
                {
                    this.EndDate = res;
                }
                entryDate.Text = GlobalFunctions.PersianDate(res);
            }
        }
        /// <summary>
        /// Save handler. The course title is the only required field and is checked before any
        /// network call. Every other entry is sent as typed, even when it is empty.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(entCourse.Text))
            {
                await DisplayAlert("خطا", "عنوان دوره را وارد نمایید", "تایید");
                return;
            }
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                Services.ApiCustomer apiCustomer = new Services.ApiCustomer();
                var history = new Model.Tables.Pub_EducationHistory();
                // long.Parse throws when Customer_ID is not numeric. That exception lands in the
                // catch below and is shown as a general error.
                history.EducationHistory_Customer_Ref = long.Parse(Settings.Customer_ID);
                history.EducationHistory_ID = this.EducationHistory_ID;
                history.EducationHistory_Course = entCourse.Text;
                history.EducationHistory_University = entUniversity.Text;
                history.EducationHistory_Teacher = entTeacher.Text;
                history.EducationHistory_BeginDate = entBeginDate.Text;
                history.EducationHistory_EndDate = entEndDate.Text;
                history.EducationHistory_Score = entScore.Text;
                history.EducationHistory_Diploma = entDiploma.Text;
                history.EducationHistory_Duration = entDuration.Text;
                var response = await apiCustomer.SaveEducationHistoryAsync(history, Settings.AccessToken);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // The service reports success as the string "1" or "2". Any other string is shown
                // to the user as-is, and the popup stays open so the input can be corrected.
                if (response == "1" || response == "2")
                {
                    await DisplayAlert("پیام", "سابقه با موفقیت ذخیره شد", "تایید");
                    // The awaiting Show caller is given true before the popup is removed.
                    _tcs?.SetResult(true);
                    await PopupNavigation.Instance.PopAsync();

                }
                else
                    await DisplayAlert("پیام", response, "تایید");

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
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }
        /// <summary>
        /// Cancel handler: it closes the popup first, then completes Show with false.
        /// </summary>
        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
            _tcs?.SetResult(false);
        }
        /// <summary>
        /// Pushes this page as a popup and resumes only when the save handler completes with true
        /// or the cancel handler with false.
        /// </summary>
        public async Task<Boolean> Show()
        {

            _tcs = new TaskCompletionSource<bool>();
            await PopupNavigation.Instance.PushAsync(this);
            return await _tcs.Task;
        }
    }
}
