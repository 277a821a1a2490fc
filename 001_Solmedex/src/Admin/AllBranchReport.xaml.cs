/*
 * Shows a company-wide summary of branch statistics for one 24-hour window, plus a column chart of
 * registrations over the last seven days. On first appearance, and only if there is internet
 * access, GetAllBranchStat loads the summary for the window ending at regDate, fills the labels,
 * and builds the chart into ModelChart. Tapping the date opens a picker starting at the shown
 * Persian date. The chosen day, with the current time of day, becomes the new regDate, and only
 * the summary labels are fetched again. Both paths wrap the calls in a loading overlay. A failure
 * whose message contains "401" opens the login page; any other failure shows a toast with the
 * message.
 */
using Plugin.Settings;
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Services;
using Solmedex.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllBranchReport : ContentPage
    {
        public Microcharts.Chart chart { get; private set; }
        /// <summary>
        /// Filled by GetAllBranchStat. The setter raises no change notification, so the page
        /// re-binds itself after assigning it.
        /// </summary>
        public OxyPlot.PlotModel ModelChart { get; private set; }
        /// <summary>
        /// End instant of the report window. It starts as the page's creation time and is replaced
        /// whenever a date is picked.
        /// </summary>
        DateTime regDate = DateTime.Now;
        /// <summary>
        /// OnAppearing can run every time the page comes back into view; this flag limits the
        /// automatic load to the first time.
        /// </summary>
        bool _firstAppearance = true;
        public AllBranchReport()
        {
            InitializeComponent();
            // The tap handler parses this Persian-calendar text back into a DateTime, so the entry
            // must start filled.
            entDate.Text = DateTime.Now.Date.PersianDate();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                // Checked only once; if offline, nothing is loaded until a date is picked.
                var currentNetworkAccess = Connectivity.NetworkAccess;
                if (currentNetworkAccess == NetworkAccess.Internet)
                {
                    await GetAllBranchStat(regDate);
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
           

        }

        async Task GetAllBranchStat(DateTime date)
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiAdmin apiAdmin = new ApiAdmin();
                // The window is exactly 24 hours ending at the given instant, both ends in
                // yyyyMMddHHmmss. For example, at 14:30:05 the start is 14:30:05 on the previous
                // day.
                var model = await apiAdmin.GetAllBranchStatAsync(Settings.Company_ID,Settings.Username,date.AddDays(-1).ToString("yyyyMMddHHmmss"),date.ToString("yyyyMMddHHmmss"),Settings.AccessToken);
                // When the API returns null, the labels keep their previous values, and the chart
                // is still built below.
                if (model != null)
                {
                    lblBranchCount.Text = model.BranchCount.ToString();
                    lblTeacherCount.Text = model.TeacherCount.ToString();
                    lblStudentCount.Text = model.StudentCount.ToString();
                    lblContactCount.Text = model.ContactCount.ToString();
                    lblAdviceCount.Text = model.AdviceCount.ToString();
                    // Total registrations are new plus extended, so 3 new and 2 extended shows 5.
                    lblRegCount.Text = (model.NewRegCount + model.ExtendRegCount).ToString();
                    // "N0" adds group separators and drops decimals; the currency unit text comes
                    // from settings.
                    lblIncome.Text = model.Income.ToString("N0") +" "+ Settings.MoneyUnitText;
                    lblNewRegCount.Text = model.NewRegCount.ToString();
                    lblNewRegIncome.Text = model.NewRegIncome.ToString("N0") + " " + Settings.MoneyUnitText;
                    lblWaitingCount.Text = model.WaitingCount.ToString();
                }

				// The chart ignores the date parameter. It always covers today and the six days
				// before it, in yyyyMMdd, which is seven calendar days inclusive.
				List<RegisterDateCount> chartList = await apiAdmin.GetRegisterStatisticsReportAsync(
				   Settings.Company_ID, Settings.Username, DateTime.Now.AddDays(-6).ToString("yyyyMMdd"), DateTime.Now.ToString("yyyyMMdd"), "0", Settings.AccessToken);
				var MyModel = new OxyPlot.PlotModel { Title = "نمودار ثبت نام ۷ روز اخیر" };
                MyModel.TitleFontSize = 12;
                MyModel.SubtitleFontWeight = 1;
                var categoryAxis1 = new OxyPlot.Axes.CategoryAxis();
                categoryAxis1.Position = OxyPlot.Axes.AxisPosition.Bottom;
                categoryAxis1.MajorGridlineStyle = OxyPlot.LineStyle.None;
                categoryAxis1.MinorGridlineStyle = OxyPlot.LineStyle.Dot;
                categoryAxis1.FontSize = 9;
				// Labels and columns are added in the same list order, so label i sits under
				// column i.
				for (int i = 0; i < chartList.Count; i++)
				{
                    categoryAxis1.Labels.Add(chartList[i].PersianMonthDay);
                }
              
                var series1 = new OxyPlot.Series.ColumnSeries { IsStacked = false};
				for (int i = 0; i < chartList.Count; i++)
				{
                  // A category index of -1 lets OxyPlot place each column by its position in the
                  // series.
                  series1.Items.Add(new OxyPlot.Series.ColumnItem(chartList[i].RegCount,-1));
				}

				MyModel.Series.Add(series1);
                MyModel.Axes.Add(categoryAxis1);
                ModelChart = MyModel;
                // Clearing and then restoring the BindingContext forces the bindings to read
                // ModelChart again, since the property sends no notification.
                BindingContext = null;
                BindingContext = this;
				DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // A message containing "401" is treated as an expired or invalid token and sends
                // the user to log in again.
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
            Entry entryDate;
            // The picker opens only when the entry holds a date it can parse as its starting
            // point.
            if (entDate.Text != "" && entDate.Text != null)
            {
                entryDate = entDate;
                string date = entryDate.Text;
                DateTime bdate = GlobalFunctions.ConvertPersianDate(date);
                MyDatePicker myDatePicker = new MyDatePicker(bdate);
                DateTime result = await myDatePicker.Show();
                DateTime _now = DateTime.Now;
                // Keeps the picked day but uses the current clock time. The window therefore ends
                // at today's time of day on the chosen date.
                regDate = new DateTime(result.Year, result.Month, result.Day, _now.Hour, _now.Minute, _now.Second);
                entryDate.Text = result.PersianDate();

                try
                {
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    ApiAdmin apiAdmin = new ApiAdmin();
                    // Same 24-hour window as GetAllBranchStat, but the seven-day chart is not
                    // rebuilt here.
                    var model = await apiAdmin.GetAllBranchStatAsync(Settings.Company_ID, Settings.Username, regDate.AddDays(-1).ToString("yyyyMMddHHmmss"), regDate.ToString("yyyyMMddHHmmss"), Settings.AccessToken);
                    if (model != null)
                    {
                        lblBranchCount.Text = model.BranchCount.ToString();
                        lblTeacherCount.Text = model.TeacherCount.ToString();
                        lblStudentCount.Text = model.StudentCount.ToString();
                        lblContactCount.Text = model.ContactCount.ToString();
                        lblAdviceCount.Text = model.AdviceCount.ToString();
                        lblRegCount.Text = (model.NewRegCount + model.ExtendRegCount).ToString();
                        lblIncome.Text = model.Income.ToString("N0") + " " + Settings.MoneyUnitText;
                        lblNewRegCount.Text = model.NewRegCount.ToString();
                        lblNewRegIncome.Text = model.NewRegIncome.ToString("N0") + " " + Settings.MoneyUnitText;
                        lblWaitingCount.Text = model.WaitingCount.ToString();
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
                        DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
                    }
                }

            }

        }
    }
}
