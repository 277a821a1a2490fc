/*
 * Shows statistics for one branch: counts of students, teachers and courses, and a column chart of
 * daily registrations. The Branch property must be set before the page appears, because the first
 * OnAppearing reads its ID to fetch the report. Results go into plain properties, and then the
 * binding context is reset so the XAML reads them all at once. Tapping the date entry opens a date
 * picker and repeats the fetch with the counts window ending on the chosen date. On errors the
 * page hides the overlay, opens login when the message contains 401, and otherwise shows a
 * message.
 */
using Microcharts;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Series;
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Services;
using Solmedex.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BranchReportPage : ContentPage
    {
        public Chart chart { get; private set; }
        /// <summary>
        /// Chart model for the view; each fetch builds a new one and replaces it whole instead of
        /// changing the old one.
        /// </summary>
        public PlotModel ModelChart { get; private set; }
        public Pub_Branch Branch { get; set; }
        /// <summary>
        /// Branch_Name and the three counts are copied from the branch and the stats response so
        /// the XAML can bind to them; the screen updates only after a binding context reset.
        /// </summary>
        public string Branch_Name { get; set; }
        public long StudentCount { get; set; }
        public long TeacherCount { get; set; }
        public long CourseCount { get; set; }
        /// <summary>
        /// Date shown on screen in Persian format: today after the first load, and the picked day
        /// after a date selection.
        /// </summary>
        public string CurrentDate { get; set; }
        private bool _firstAppearance = true;
        /// <summary>
        /// End of the counts window on the date picker path; it keeps the picked day with the
        /// current time of day.
        /// </summary>
        private DateTime regDate = DateTime.Now;
        public BranchReportPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current != NetworkAccess.Internet)
                {                    
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                    // Returns without loading; _firstAppearance is already false, so later
                    // appearances will not try again.
                    return;
                }
                else
                {
                    await GetBranchReport(Branch.Branch_ID.ToString());
                }
            }
        }

        private async Task GetBranchReport(string branchId)
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                var today = DateTime.Now;
                CurrentDate = GlobalFunctions.PersianDate(today.Date);
                ApiAdmin apiAdmin = new ApiAdmin();

                // Counts cover the 24 hours ending now, sent as yyyyMMddHHmmss; at 14:30:00 the
                // window starts at 14:30:00 the previous day.
                var counterModel = await apiAdmin.GetBranchStatAsync(Branch.Branch_ID, Settings.Username, DateTime.Now.AddDays(-1).ToString("yyyyMMddHHmmss"), DateTime.Now.ToString("yyyyMMddHHmmss"), Settings.AccessToken);
                Branch_Name = Branch.Branch_Name;
                StudentCount = counterModel.StudentCount;
                TeacherCount = counterModel.TeacherCount;
                CourseCount = counterModel.CourseCount;
                // Wrapped in a one-item list because the report list view takes a collection.
                var counterList = new List<CounterModel>() { counterModel };
                // Chart data spans seven calendar days by date only, from six days ago through
                // today, formatted yyyyMMdd.
                var chartList = await apiAdmin.GetRegisterStatisticsReportAsync(Settings.Company_ID, Settings.Username, DateTime.Now.AddDays(-6).ToString("yyyyMMdd"), DateTime.Now.ToString("yyyyMMdd"), Branch.Branch_ID.ToString(), Settings.AccessToken);

                PlotModel modelChart = new PlotModel { Title = "نمودار ثبت نام ۷ روز اخیر" };
                modelChart.TitleFontSize = 12;
                modelChart.SubtitleFontWeight = 1;

                // Category axis: each label belongs to the column at the same index, so labels and
                // items are added together in one loop to keep them in the same order.
                var xaxis = new OxyPlot.Axes.CategoryAxis()
                {
                    Position = OxyPlot.Axes.AxisPosition.Bottom,
                    MajorGridlineStyle = LineStyle.None,
                    MinorGridlineStyle = LineStyle.Dot,
                    FontSize = 9
                };

                
                var s1 = new ColumnSeries { IsStacked = false };
                for (int i = 0; i < chartList.Count; i++)
                {
                    xaxis.Labels.Add(chartList[i].PersianMonthDay);
                    // A category index of -1 places the column by its position in Items, which
                    // matches the label added just above.
                    s1.Items.Add(new ColumnItem(chartList[i].RegCount, -1));
                }
                modelChart.Series.Add(s1);
                modelChart.Axes.Add(xaxis);
                ModelChart = modelChart;

                // Reset after every property is assigned, so bindings read the new counts, date
                // and chart in a single pass.
                this.BindingContext = null;
                this.BindingContext = this;
                ReportListView.ItemsSource = counterList;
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
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }

        private async void TapDatePicker_Tapped(object sender, EventArgs e)
        {

            // Finds the entry named entDate inside the tapped layout; nothing happens if it is
            // missing or its text is empty.
            var entryDate = (Entry)(sender as StackLayout).FindByName("entDate");
            if (entryDate != null)
            {
                if (entryDate.Text != "")
                {
                    string date = entryDate.Text;
                    // Parses the entry's Persian date text so the picker opens on the date already
                    // shown.
                    var bdate = GlobalFunctions.ConvertPersianDate(date);
                    var myDatePicker = new MyDatePicker(bdate);
                    var result = await myDatePicker.Show();

                    var _now = DateTime.Now;
                    // Keeps the picked calendar day but takes hour, minute and second from now, so
                    // the 24-hour window ends at the same time of day on the chosen date.
                    regDate = new DateTime(result.Year, result.Month, result.Day, _now.Hour, _now.Minute, _now.Second);
                    CurrentDate = GlobalFunctions.PersianDate(result);
                    try
                    {
                        DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                        DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                        ApiAdmin apiAdmin = new ApiAdmin();
                        

                        // Same call as in GetBranchReport, except the window ends at regDate:
                        // picking a day at 09:15:00 gives 09:15:00 the day before up to 09:15:00
                        // on that day.
                        var counterModel = await apiAdmin.GetBranchStatAsync(Branch.Branch_ID, Settings.Username, regDate.AddDays(-1).ToString("yyyyMMddHHmmss"), regDate.ToString("yyyyMMddHHmmss"), Settings.AccessToken);
                        Branch_Name = Branch.Branch_Name;
                        StudentCount = counterModel.StudentCount;
                        TeacherCount = counterModel.TeacherCount;
                        CourseCount = counterModel.CourseCount;
                        var counterList = new List<CounterModel>() { counterModel };
                        // The chart range is computed from DateTime.Now as in GetBranchReport, so
                        // the chart stays on the seven days ending today whatever date is picked.
                        var chartList = await apiAdmin.GetRegisterStatisticsReportAsync(Settings.Company_ID, Settings.Username, DateTime.Now.AddDays(-6).ToString("yyyyMMdd"), DateTime.Now.ToString("yyyyMMdd"), Branch.Branch_ID.ToString(), Settings.AccessToken);

                        PlotModel modelChart = new PlotModel { Title = "نمودار ثبت نام ۷ روز اخیر" };
                        modelChart.TitleFontSize = 12;
                        modelChart.SubtitleFontWeight = 1;

                        var xaxis = new OxyPlot.Axes.CategoryAxis()
                        {
                            Position = OxyPlot.Axes.AxisPosition.Bottom,
                            MajorGridlineStyle = LineStyle.None,
                            MinorGridlineStyle = LineStyle.Dot,
                            FontSize = 9
                        };


                        var s1 = new ColumnSeries { IsStacked = false};
                        for (int i = 0; i < chartList.Count; i++)
                        {
                            xaxis.Labels.Add(chartList[i].PersianMonthDay);
                            s1.Items.Add(new ColumnItem(chartList[i].RegCount, -1));
                        }
                        modelChart.Series.Add(s1);
                        modelChart.Axes.Add(xaxis);
                        ModelChart = modelChart;

                        this.BindingContext = null;
                        this.BindingContext = this;
                        ReportListView.ItemsSource = counterList;
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();

                    }
                    catch(Exception ex)
                    {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        if (ex.Message.Contains("401"))
                        {
                            await Navigation.PushAsync(new Login());
                        }
                        else
                        {
                            DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
                        }
                    }
                }
            }
        }
    }
}
