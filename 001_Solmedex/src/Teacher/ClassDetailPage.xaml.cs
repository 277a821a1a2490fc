/*
 * Shows a class's details as the first tab of ClassInfoPage. On first appearance, and only when
 * online, GetClassInfo fetches the class into clsModel. OnAppearing then fills the labels, binds
 * the page to clsModel and shows the action buttons. BtnScores_Clicked passes clsModel on to the
 * score page, and BtnAttend_Clicked switches the parent tab to the sessions page.
 */
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    public partial class ClassDetailPage : ContentPage
    {
        private bool _firstAppearance = true;
        /// <summary>
        /// Stays "0" when the parameterless constructor is used, and that value is then sent to the
        /// server as is.
        /// </summary>
        string ClassID = "0";
        /// <summary>
        /// The fetched class. It stays null if the fetch fails, and both OnAppearing and
        /// BtnScores_Clicked check for that.
        /// </summary>
        Solmedex.Model.Views.Classes clsModel;

        public ClassDetailPage()
        {
            InitializeComponent();
        }

        public ClassDetailPage(string clsID)
        {
            InitializeComponent();

            ClassID = clsID;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_firstAppearance)
            {
                _firstAppearance = false;

                var connection = Connectivity.NetworkAccess;

                if (connection == NetworkAccess.Internet)
                {
                    await GetClassInfo(ClassID);

                    // When the fetch failed, the labels are left as they are, yet the table is
                    // still shown and the page is bound to null.
                    if (clsModel != null)
                    {
                        lblCourseName.Text = clsModel.Course_Name;
                        lblClassTitle.Text = clsModel.Course_Name;
                        lblTermName.Text = clsModel.Term_Name;
                        lblClassID.Text = clsModel.Class_ID.ToString();
                        lblDepartment_Name.Text = clsModel.Department_Name;
                        lblClass_Property.Text = clsModel.Class_Property;
                        lblClassType_Name.Text = clsModel.ClassType_Name;
                        // The four dates are nullable. A missing date shows as an empty string,
                        // and a present one is formatted by GlobalFunctions.PersianDate.
                        lblClass_BeginDate.Text = clsModel.Class_BeginDate!=null? GlobalFunctions.PersianDate((DateTime)clsModel.Class_BeginDate): "";
                        lblClass_MidTermDate.Text = clsModel.Class_MidTermDate != null ? GlobalFunctions.PersianDate((DateTime)clsModel.Class_MidTermDate) : "" ;
                        lblClass_ExamDate.Text = clsModel.Class_ExamDate != null ? GlobalFunctions.PersianDate((DateTime)clsModel.Class_ExamDate) : "";
                        lblClass_EndDate.Text = clsModel.Class_EndDate != null ? GlobalFunctions.PersianDate((DateTime)clsModel.Class_EndDate) : "";
                        lblClass_SessionCount.Text = clsModel.Class_SessionCount.ToString();

                    }

                    tblInfo.IsVisible = true;

                    // Clearing the context first makes the bindings re-read clsModel even if the
                    // same object was bound before.
                    BindingContext = null;
                    BindingContext = clsModel;

                    // The buttons get their height only once loading has run, whether or not it
                    // succeeded, and only on the online path.
                    btnPay.HeightRequest = 40;
                    btnAttend.HeightRequest = 40;
                }
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        /// <summary>
        /// Stores the result in clsModel instead of returning it. On failure it hides the loading
        /// page and either opens Login when the message contains 401 or shows a generic error.
        /// </summary>
        private async Task GetClassInfo(string clsID)
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher apiTeacher = new ApiTeacher();
                clsModel = await apiTeacher.SelectClassAsync(clsID, Settings.AccessToken);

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

        private async void BtnScores_Clicked(object sender, EventArgs e)
        {
            if (clsModel != null)
            {
                EnterScorePage scorePage = new EnterScorePage() { BindingContext = clsModel };
                await Navigation.PushAsync(scorePage);
            }
        }

        /// <summary>
        /// Depends on the parent being a TabbedPage whose third child is the sessions page, which
        /// is the order ClassInfoPage adds its children.
        /// </summary>
        private void BtnAttend_Clicked(object sender, EventArgs e)
        {
            TabbedPage tab = this.Parent as TabbedPage;
            tab.CurrentPage = tab.Children[2];
        }
    }
}
