/*
 * Runs a popup that lets the user choose a date on the Persian calendar from three lists: year,
 * month and day. SelectedDate holds the chosen date, and PrYear, PrMonth and PrDayOfMonth hold its
 * Persian parts. OnAppearing and the today button derive those parts from SelectedDate; the list
 * handlers go the other way and rebuild SelectedDate from them. The day list is rebuilt whenever
 * the year or month changes. Show pushes the popup and waits until the confirm button completes
 * _tcs with SelectedDate.
 */
using Solmedex.Helpers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Solmedex.Model.MyDate;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views {
    public partial class MyDatePicker : PopupPage {
        #region Properties

        public List<YearModel> YearList { get; private set; }
        public List<DayModel> DayList { get; private set; }
        public List<MonthModel> MonthList { get; private set; }

        public int PrYear { get; private set; }
        public int PrMonth { get; private set; }
        public int PrDayOfMonth { get; private set; }
        public string PrDayOfWeek { get; private set; }
        public string PersianDate { get; private set; }
        public DateTime SelectedDate { get; private set; }

        /// <summary>
        /// Created by Show and completed by the confirm button; it stays null if the page is pushed
        /// some other way, hence the null-conditional calls.
        /// </summary>
        private TaskCompletionSource<DateTime> _tcs = null;

        #endregion Properties

        #region Constructor And Method

        /// <summary>
        /// InitializeComponent must run before InitDatePicker because it creates lstYear and
        /// lstMonth. The day list waits for OnAppearing, since its length depends on the date.
        /// </summary>
        public MyDatePicker() {
            SelectedDate = DateTime.Now.Date;
            InitializeComponent();
            InitDatePicker();
            BindingContext = this;
        }
        /// <summary>
        /// this() has already set SelectedDate to today, so this line overrides it; a null argument
        /// keeps today.
        /// </summary>
        public MyDatePicker(DateTime? CurrentDate) : this() {
            SelectedDate = (CurrentDate == null) ? DateTime.Now.Date : CurrentDate.Value;
        }

        #endregion Constructor And Method

        #region Override Method

        /// <summary>
        /// The date is split here rather than in the constructor so that the value set by the
        /// second constructor is the one used.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();
            PersianDate = SelectedDate.PersianDate();
            var pr = new PersianCalendar();

            PrDayOfMonth = pr.GetDayOfMonth(SelectedDate);
            PrDayOfWeek = SelectedDate.PersianDayOfWeek();
            PrMonth = pr.GetMonth(SelectedDate);
            PrYear = pr.GetYear(SelectedDate);


            lblSelectedDateLong.Text = SelectedDate.PersianDateLong();
            lblSelectedDate.Text = PersianDate;
            InitDayList();
            ScrollToDates();
        }

        #endregion Override Method

        #region Private Method

        /// <summary>
        /// Requires PrYear between 1300 and 1500 and PrDayOfMonth present in DayList, because
        /// FindIndex returns -1 for a missing item and the indexing below would then throw.
        /// </summary>
        private void ScrollToDates() {
            var yearIndex = YearList.FindIndex(x => x.YearNumber == PrYear);
            var monthIndex = MonthList.FindIndex(x => x.MonthNumber == PrMonth);
            var dayIndex = DayList.FindIndex(x => x.DayNumber == PrDayOfMonth);

            lstYear.SelectedItem = YearList[yearIndex];
            lstMonth.SelectedItem = MonthList[monthIndex];
            lstDay.SelectedItem = DayList[dayIndex];

            lstYear.ScrollTo(lstYear.SelectedItem, ScrollToPosition.Start, true);
            lstMonth.ScrollTo(lstMonth.SelectedItem, ScrollToPosition.Start, true);
            lstDay.ScrollTo(lstDay.SelectedItem, ScrollToPosition.Start, true);
        }
        private void InitDatePicker() {
            YearList = new List<YearModel>();
            // Builds the 201 years from 1300 to 1500 inclusive.
            for (int i = 1300; i < 1501; i++) {
                YearList.Add(new YearModel() {
                    YearNumber = i
                });
            }
            lstYear.ItemsSource = YearList;

            MonthList = new List<MonthModel>();
            for (int i = 1; i <= 12; i++) {
                MonthList.Add(new MonthModel() {
                    MonthNumber = i
                });
            }
            lstMonth.ItemsSource = MonthList;
        }
        /// <summary>
        /// Persian months 1–6 have 31 days and months 7–11 have 30. Month 12 has 30 days in a leap
        /// year and 29 otherwise; for example, month 12 of a non-leap year gives days 1–29.
        /// </summary>
        private void InitDayList() {
            int numDayOfMonth = 0;
            if (PrMonth <= 6) {
                numDayOfMonth = 31;
            }
            else if (PrMonth > 6 && PrMonth <= 11) {
                numDayOfMonth = 30;
            }
            else if (PrMonth == 12) {
                var pr = new PersianCalendar();
                if (pr.IsLeapYear(PrYear))
                    numDayOfMonth = 30;
                else
                    numDayOfMonth = 29;
            }

            DayList = new List<DayModel>();
            for (int i = 1; i <= numDayOfMonth; i++) {
                DayList.Add(new DayModel() {
                    DayNumber = i
                });
            }
            lstDay.ItemsSource = DayList;

            //اگر روز در لیست مشخص است -- روزی که در لیست سال و ماه انتخاب شده به روز نیز دهد
            //اگر لیست دارای قابلیت انتخاو به لیست اول روز دهد
            if (PrDayOfMonth <= numDayOfMonth)  {
                var dayIndex = DayList.FindIndex(x => x.DayNumber == PrDayOfMonth);
                lstDay.SelectedItem = DayList[dayIndex];
            }
            else {
                lstDay.SelectedItem = DayList[0];
            }

        }
        /// <summary>
        /// Builds a string such as "1402/03/05" from year 1402, month 3 and day 5, then converts it
        /// back to a DateTime. If the conversion throws, SelectedDate and both labels keep their
        /// previous values.
        /// </summary>
        private void CalcNewDate() {
            string datestr = PrYear.ToString() + "/" + PrMonth.ToString("00") + "/" + PrDayOfMonth.ToString("00");
            try {
                SelectedDate = GlobalFunctions.ConvertPersianDate(datestr);
                lblSelectedDateLong.Text = SelectedDate.PersianDateLong();
                lblSelectedDate.Text = datestr;
            }
            catch (Exception) {
            }
        }

        #endregion Private Method

        #region Event

        /// <summary>
        /// The year matters to the day count only through leap years in month 12, but the day list
        /// is rebuilt on every year change.
        /// </summary>
        private void LstYear_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
            PrYear = (lstYear.SelectedItem as YearModel).YearNumber;
            InitDayList();
            CalcNewDate();
            ScrollToDates();
        }
        private void LstMonth_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
            PrMonth = (lstMonth.SelectedItem as MonthModel).MonthNumber;
            InitDayList();
            CalcNewDate();
            ScrollToDates();
        }
        /// <summary>
        /// Changing the day does not alter the month's length, so the day list is not rebuilt.
        /// </summary>
        private void LstDay_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
            PrDayOfMonth = (lstDay.SelectedItem as DayModel).DayNumber;
            CalcNewDate();
            ScrollToDates();
        }
        /// <summary>
        /// Closes first and then hands SelectedDate to the caller awaiting Show.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e) {
            await PopupNavigation.Instance.PopAsync(true);
            _tcs?.SetResult(SelectedDate);
        }
        /// <summary>
        /// Closes the popup without setting a result on _tcs.
        /// </summary>
        async private void Button_Clicked_2(object sender, EventArgs e) {
            await PopupNavigation.Instance.PopAsync(true);
        }
        /// <summary>
        /// Resets to today using the same steps as OnAppearing.
        /// </summary>
        private void Button_Clicked_1(object sender, EventArgs e) {
            SelectedDate = DateTime.Now.Date;
            PersianDate = SelectedDate.PersianDate();
            var pr = new PersianCalendar();

            PrDayOfMonth = pr.GetDayOfMonth(SelectedDate);
            PrDayOfWeek = SelectedDate.PersianDayOfWeek();
            PrMonth = pr.GetMonth(SelectedDate);
            PrYear = pr.GetYear(SelectedDate);


            lblSelectedDateLong.Text = SelectedDate.PersianDateLong();
            lblSelectedDate.Text = PersianDate;
            InitDayList();
            ScrollToDates();
        }
        public async Task<DateTime> Show() {
            _tcs = new TaskCompletionSource<DateTime>();
            await PopupNavigation.Instance.PushAsync(this, true);
            return await _tcs.Task;
        }
        #endregion Event
    }
}
