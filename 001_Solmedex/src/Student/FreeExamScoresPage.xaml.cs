/*
 * Shows the scores and pass status for one registration identified by FID, loading them once, on
 * first appearance, when the device is online. GetScores fetches the registration record by FID
 * and uses its FreeExamDtl_FreeExam_Ref and FreeExamDtl_ID to fetch the scores. It then sets the
 * chart and empty-list flags. It fetches the pass condition by FID and maps it through
 * GlobalFunctions into the icon, colour and text bound by the view. A final BindingContext reset
 * publishes all of these properties together.
 */
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Solmedex.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Solmedex.Student
{
    public partial class FreeExamScoresPage : ContentPage
    {

        public FreeExamScoresPage(string feID)
        {
            InitializeComponent();
            FID = feID;
        }

        public string FID { get; set; }
        public bool ChartIsVisible { get; private set; }
        public bool ListIsEmpty { get; private set; }
        public string StatusIcon { get; private set; }
        public string StatusText { get; private set; }
        public string StatusColor { get; private set; }
        /// <summary>
        /// Set to false on the first OnAppearing, so later appearances do not reload.
        /// </summary>
        private bool _firstAppearance = true;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    await GetScores();
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        private async Task GetScores()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var apiStudent = new Solmedex.Services.ApiStudent();
                var feDtls = await apiStudent.SelectFreeExamDetailsAsync(FID, Settings.AccessToken);
                // The scores call needs two ids from the details record: the exam reference and
                // the registration's own id.
                var scores = await apiStudent.SelectFreeExamScoresAsync(feDtls.FreeExamDtl_FreeExam_Ref.ToString(), feDtls.FreeExamDtl_ID.ToString(), Settings.AccessToken);
                ScoresListView.ItemsSource = scores;
                // ChartIsVisible and ListIsEmpty are always opposites: 3 scores gives chart true
                // and empty false, and 0 scores gives the reverse.
                ChartIsVisible = scores.Count != 0;
                ListIsEmpty = !ChartIsVisible;
                // If this call throws, ScoresListView keeps the scores already assigned, but the
                // flag and status bindings are not refreshed because the reset below is skipped.
                var passStatus = await apiStudent.SelectFreeExamConditionAsync(FID, Settings.AccessToken);
                StatusIcon = GlobalFunctions.GetPassStatusFaIcon(passStatus);
                StatusColor = GlobalFunctions.GetPassStatusColor(passStatus);
                StatusText = GlobalFunctions.GetPassStatusText(passStatus);
                // The properties raise no change notification, so clearing and resetting
                // BindingContext makes the view re-read the flags and status values.
                BindingContext = null;
                BindingContext = this;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // A "401" in the message pushes Login; any other error shows a generic long toast
                // without the exception text.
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
