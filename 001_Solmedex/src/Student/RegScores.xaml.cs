/*
 * Shows a student's scores for one registration, either final scores or those of a chosen other
 * exam, as a list, a pass-status indicator and an OxyPlot column chart comparing each score with
 * the class maximum. OnAppearing selects the first score type, which fires the type picker
 * handler. Index 0 loads final scores directly, while index 1 fills pickerExams, whose first
 * selection fires PickerExams_SelectedIndexChanged to load that exam's scores. Each loader wraps
 * its API calls in the shared loading overlay, writes the page's properties, then rebinds the page
 * to itself. A failure whose message contains "401" pushes Login, and any other failure shows a
 * generic toast.
 */
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegScores : ContentPage
    {
        /// <summary>
        /// ChartIsVisible and ListIsEmpty are always set together as opposites, so either the chart
        /// or the empty-list state is shown. Bindings see new values only after the BindingContext
        /// reset in the loaders.
        /// </summary>
        public bool ChartIsVisible { get; private set; }
        public bool ListIsEmpty { get; private set; }
        public int TypeSelectedIndex { get; private set; }


        public Microcharts.Chart chart { get; private set; }
        /// <summary>
        /// A new PlotModel is built and assigned on each load rather than the previous one being
        /// edited.
        /// </summary>
        public OxyPlot.PlotModel ModelChart { get; private set; }
        /// <summary>
        /// StatusIcon, StatusText and StatusColor are all derived from one pass-status string
        /// through Helpers.GlobalFunctions, so the three describe the same status.
        /// </summary>
        public string StatusIcon { get; private set; }
        public string StatusText { get; private set; }
        public string StatusColor { get; private set; }

        /// <summary>
        /// Stops OnAppearing from reselecting the score type, and so reloading, when the page
        /// reappears after a pushed page such as Login is popped.
        /// </summary>
        private bool _firstAppearance = true;

        /// <summary>
        /// Registration ID sent with every API call on this page; stays "0" when the parameterless
        /// constructor is used.
        /// </summary>
        string RegID = "0";

        public RegScores()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs before RegID is
        /// stored.
        /// </summary>
        public RegScores(string regID) : this()
        {
            RegID = regID;
        }

        /// <summary>
        /// Acts only on a connected device. Index 0 hides the exam picker and loads final scores.
        /// Index 1 hides the final exam name panel, shows the picker and loads the exam list. Any
        /// other index, such as -1, does nothing. When offline, a short toast is shown and the
        /// current content stays.
        /// </summary>
        private async void PickerScoreType_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;

            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                if (selectedIndex == 0)
                {
                    pickerExams.IsVisible = false;
                    await GetFinalScores();
                }
                else if (selectedIndex == 1)
                {
                    pnlExamName.IsVisible = false;
                    pickerExams.IsVisible = true;
                    await GetOtherExams();
                }
            }
            else
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_firstAppearance)
            {
                _firstAppearance = false;
                // The picker starts at -1, so setting 0 raises SelectedIndexChanged and the first
                // load runs through PickerScoreType_SelectedIndexChanged.
                pickerScoreType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Loads the registration record and its final scores, then fills the list, the status
        /// fields, the exam name panel and the chart.
        /// </summary>
        private async Task GetFinalScores()
        {
            try
            {
                // The overlay is initialised with a fresh indicator page on each call, and both
                // the success path and the catch hide it.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                var apiStudent = new ApiStudent();

                // Registrtion
                RegistrationStudent regModel = await apiStudent.GetRegistrationAsync(RegID, Helpers.Settings.AccessToken);

                // Scores
                List<ScoresStudent> scores = await apiStudent.SelectRegFinalScoresAsync(RegID, Helpers.Settings.AccessToken);
                ScoresListView.ItemsSource = scores;

                // For final scores, the pass status and exam name come from the registration
                // record rather than from a per-exam call.
                string passStatus = regModel.Registration_Condition;
                string examName = regModel.Exam_Name;
                StatusIcon = Helpers.GlobalFunctions.GetPassStatusFaIcon(passStatus);
                StatusColor = Helpers.GlobalFunctions.GetPassStatusColor(passStatus);
                StatusText = Helpers.GlobalFunctions.GetPassStatusText(passStatus);

                lblExamName.Text = examName;
                // The exam name panel appears only when at least one score came back.
                pnlExamName.IsVisible = scores.Count > 0;

                ChartIsVisible = scores.Count != 0;
                ListIsEmpty = !ChartIsVisible;

                // The chart has one category per score, with s1 holding the student's score and s2
                // the class maximum, drawn as unstacked columns side by side. For example, scores
                // 15 and 18 with maxima 19 and 20 give two labels, each with a column pair: (15,
                // 19) and (18, 20).
                var modelChart = new OxyPlot.PlotModel { Title = "مقایسه نمرات با بالاترین نمره کلاس" };
                modelChart.TitleFontSize = 15;
                var xaxis = new OxyPlot.Axes.CategoryAxis();
                xaxis.Position = OxyPlot.Axes.AxisPosition.Bottom;
                xaxis.MajorGridlineStyle = OxyPlot.LineStyle.Solid;
                xaxis.MinorGridlineStyle = OxyPlot.LineStyle.Dot;
                xaxis.FontSize = 9;
                var s1 = new OxyPlot.Series.ColumnSeries() { IsStacked = false };
                var s2 = new OxyPlot.Series.ColumnSeries() { IsStacked = false };
                for (int i = 0; i < scores.Count; i++)
                {
                    // ExamScore_LName is the label unless it equals exactly an empty string; only
                    // then is ExamScore_Name used.
                    xaxis.Labels.Add(scores[i].ExamScore_LName == "" ? scores[i].ExamScore_Name : scores[i].ExamScore_LName);

                    // A category index of -1 places each item by its position in the series, so
                    // item i lines up with axis label i.
                    s1.Items.Add(new OxyPlot.Series.ColumnItem((double)scores[i].Score_Score, -1));
                    s2.Items.Add(new OxyPlot.Series.ColumnItem((double)scores[i].MaxScore, -1));
                }

                modelChart.Series.Add(s1);
                modelChart.Series.Add(s2);
                modelChart.Axes.Add(xaxis);
                ModelChart = modelChart;


                // The properties set above raise no change notifications, so clearing and
                // reassigning BindingContext makes every binding re-read them.
                BindingContext = null;
                BindingContext = this;

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // An authorization failure is recognised only by the text 401 in the exception
                // message. In that case the Login page is pushed onto this page's navigation
                // stack.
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
        /// Loads the registration's other exams into pickerExams. The score load for the chosen
        /// exam happens in PickerExams_SelectedIndexChanged.
        /// </summary>
        private async Task GetOtherExams()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                var apiStudent = new ApiStudent();

                List<Edu_Exam> ExamDataSouse = await apiStudent.SelectRegOtherExamAsync(RegID, Helpers.Settings.AccessToken);
                pickerExams.ItemsSource = ExamDataSouse;


                // The overlay is hidden before selecting the first exam because the selection
                // handler shows and hides its own. With an empty list, no selection is made and
                // the current score list and chart stay as they were.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ExamDataSouse.Count > 0)
                {
                    
                    pickerExams.SelectedIndex = 0; // event will be fired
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

        /// <summary>
        /// Performs the same steps as GetOtherExams: fetches the other exams, binds them to
        /// pickerExams and selects the first one when any exist.
        /// </summary>
        private async Task GetOtherScores()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                var apiStudent = new ApiStudent();

                List<Edu_Exam> ExamDataSouse = await apiStudent.SelectRegOtherExamAsync(RegID, Helpers.Settings.AccessToken);
                pickerExams.ItemsSource = ExamDataSouse;


                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ExamDataSouse.Count > 0)
                {
                    pickerExams.SelectedIndex = 0; // event will be fired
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

        /// <summary>
        /// Loads the chosen exam's scores and pass status, then rebuilds the list and chart the
        /// same way GetFinalScores does. The exam name panel is not touched here.
        /// </summary>
        private async void PickerExams_SelectedIndexChanged(object sender, EventArgs e)
        {
            var current = Connectivity.NetworkAccess;
            // Unlike the type picker handler, this one returns early when the device is offline.
            if (current != NetworkAccess.Internet)
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
                return;
            }

            try
            {

                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                var apiStudent = new ApiStudent();

                // Scores
                var examId = (pickerExams.SelectedItem as Edu_Exam).Exam_ID.ToString();
                // Exam_ID of the selected Edu_Exam identifies the exam. With no selected item, the
                // cast gives null and reading Exam_ID throws into the catch below.
                List<ScoresStudent> scores = await apiStudent.SelectRegScoresAsync(RegID, examId, Helpers.Settings.AccessToken);
                ScoresListView.ItemsSource = scores;

                // Registration conditions
                string passStatus = await apiStudent.GetExamStatusAsync(RegID, examId, Helpers.Settings.AccessToken);
                // Here the status comes from a separate per-exam call rather than from the
                // registration record.
                StatusIcon = Helpers.GlobalFunctions.GetPassStatusFaIcon(passStatus);
                StatusColor = Helpers.GlobalFunctions.GetPassStatusColor(passStatus);
                StatusText = Helpers.GlobalFunctions.GetPassStatusText(passStatus);

                ChartIsVisible = scores.Count != 0;
                ListIsEmpty = !ChartIsVisible;


                var modelChart = new OxyPlot.PlotModel { Title = "مقایسه نمرات با بالاترین نمره کلاس" };
                modelChart.TitleFontSize = 15;
                var xaxis = new OxyPlot.Axes.CategoryAxis();
                xaxis.Position = OxyPlot.Axes.AxisPosition.Bottom;
                xaxis.MajorGridlineStyle = OxyPlot.LineStyle.Solid;
                xaxis.MinorGridlineStyle = OxyPlot.LineStyle.Dot;
                xaxis.FontSize = 9;
                var s1 = new OxyPlot.Series.ColumnSeries() { IsStacked = false };
                var s2 = new OxyPlot.Series.ColumnSeries() { IsStacked = false };
                for (int i = 0; i < scores.Count; i++)
                {
                    xaxis.Labels.Add(scores[i].ExamScore_LName == "" ? scores[i].ExamScore_Name : scores[i].ExamScore_LName);

                    s1.Items.Add(new OxyPlot.Series.ColumnItem((double)scores[i].Score_Score, -1));
                    s2.Items.Add(new OxyPlot.Series.ColumnItem((double)scores[i].MaxScore, -1));
                }
                modelChart.Series.Add(s1);
                modelChart.Series.Add(s2);
                modelChart.Axes.Add(xaxis);
                ModelChart = modelChart;


                // Rebinding is needed for the same reason as in GetFinalScores: the properties
                // above raise no notifications.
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
    }
}
