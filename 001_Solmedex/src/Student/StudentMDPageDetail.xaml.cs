/*
 * Drives the student dashboard page: it fills labels with the customer's name, credit, message,
 * registration and waiting counts and avatar from several API calls, and sends taps on dashboard
 * tiles to other pages. Loading runs once on first appearance, and again when an avatar upload or
 * credit increase posts its refresh message, each time only while internet access is reported. A
 * global loading page covers the calls and is hidden on both success and failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Solmedex.Helpers;
using Solmedex.Views;
using Solmedex.Services;
using Solmedex.Model.Views;
using Solmedex.Model.Tables;
using Solmedex.Messaging;
using Solmedex.Requests;

namespace Solmedex.Student
{
    public partial class StudentMDPageDetail : ContentPage
    {
        /// <summary>
        /// Stops OnAppearing from fetching again on later appearances; after the first one, only
        /// the refresh messages reload the data.
        /// </summary>
        private bool _firstAppearance = true;
        public StudentMDPageDetail(Action onToggleRequest)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            btnMenu.Clicked += (s, e) => onToggleRequest();
            // Only AvatarUploader's "RefreshAvatar" and IncCreditPage's "RefreshCredit" trigger a
            // reload; the returned task is not awaited, so the handler returns while the reload
            // continues.
            MessagingCenter.Subscribe<AvatarUploader>
            (this, "RefreshAvatar", (sender) => {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    GetProfileInfo().ConfigureAwait(true);
                }
            });
            MessagingCenter.Subscribe<IncCreditPage>
            (this, "RefreshCredit", (sender) => {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    GetProfileInfo().ConfigureAwait(true);
                }
            });
        }

        protected override async void OnAppearing()
        {
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    await GetProfileInfo();
                }
                else
                {
                    // The flag is already cleared, so with no internet on first appearance the
                    // page stays empty until a refresh message arrives.
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>(DependencyFetchTarget.GlobalInstance).ShortTime(messsge);
                }
            }

            base.OnAppearing();
        }

        private async Task GetProfileInfo()
        {
            try
            {
                DependencyService.Get<ILodingPageService>(DependencyFetchTarget.GlobalInstance).InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>(DependencyFetchTarget.GlobalInstance).ShowLoadingPage();
                ApiCustomer apiCustomer = new ApiCustomer();
                // Customer_ID is stored as a string and parsed here; a value that does not parse
                // throws and ends in the catch below as an error message.
                Pub_Customer customer = await apiCustomer.SelectCustomerAsync(long.Parse(Settings.Customer_ID), Settings.AccessToken);
                // A null customer skips every label update but still hides the loading page,
                // leaving earlier values on screen.
                if (customer != null)
                {
                    //show customer Fname Lname
                    ApiStudent apiStudent = new ApiStudent();
                    CustomerDebtDemand debt = await apiStudent.GetStudentDebtDemandAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
                    lblCredit.Text = debt.Credit.ToString("N0");
                    Dictionary<string, int> statistic = await apiStudent.GetStudentStatisticsAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
                    ApiUsers apiUsers = new ApiUsers();
                    int MsgCount = await apiUsers.SelectUserMessagesCountAsync(Settings.User_ID, "1", Settings.Company_ID, "0", "0", Settings.AccessToken);
                    lblMsgCount.Text = MsgCount.ToString();
                    // A missing key in the statistics dictionary throws, so the catch shows an
                    // error after the credit and message count labels above have already changed.
                    lblRegCount.Text = statistic["RegisterCount"].ToString();
                    lblWaitCount.Text = statistic["WaitCount"].ToString();
                    ApiBase apiBase = new ApiBase();
                    var moneyUnit = await apiBase.GetCompanyMoneyUnitAsync(Settings.Company_ID);
                    if (moneyUnit == "0")
                    {
                        lblCreditCaption.Text = "اعتبار - ریال";
                    }
                    if (moneyUnit == "1")
                    {
                        lblCreditCaption.Text = "اعتبار - تومان";
                    }
                    lblCustomerName.Text = customer.Customer_FName + " " + customer.Customer_LName;
                    string picPath = "Avatar.png";
                    // An empty or null picture name keeps the bundled Avatar.png; otherwise the
                    // name is appended to Web_URL, so "pic.jpg" becomes Web_URL +
                    // "/Files/pic.jpg".
                    if (!string.IsNullOrEmpty(customer.Customer_Picture))
                    {
                        picPath = Settings.Web_URL + "/Files/" + customer.Customer_Picture;
                    }
                    CustomerPic.Source = picPath;

                }
                DependencyService.Get<ILodingPageService>(DependencyFetchTarget.GlobalInstance).HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>(DependencyFetchTarget.GlobalInstance).HideLoadingPage();
                // Unauthorized responses are spotted only by "401" appearing in the message text
                // and send the user to login; other failures show their message after an error
                // text.
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>(DependencyFetchTarget.GlobalInstance).ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }

            }
        }

        private async void ImageHandle_Tapped(object sender, EventArgs e)
        {
            // Avatar taps and the edit button both do nothing unless CanEditProfile is exactly
            // "1".
            if (Settings.CanEditProfile != "1") return;
            AvatarUploader avatarUploader = new AvatarUploader();
            await avatarUploader.Show();
        }

        private async void btnEdit_ClickedAsync(object sender, EventArgs e)
        {
            if (Settings.CanEditProfile != "1") return;
            await Navigation.PushAsync(new EditProfile());
        }

        private async void Button_ClickedAsync(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new StudentClasses());
        }

     

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Tiles push onto the Detail navigation stack of the app's MasterDetailPage, so
            // nothing happens when the main page is some other type.
            MasterDetailPage masterDetail = Application.Current.MainPage as MasterDetailPage;
            if (masterDetail == null) return;
            // The tapped Frame is matched by reference against each named tile; at most one
            // matches, and a sender that is not a Frame matches none.
            if (sender as Frame == btnClasses)
            {
                await masterDetail.Detail.Navigation.PushAsync(new StudentClasses());
            }
            if (sender as Frame == btnWaitlist)
            {
                await masterDetail.Detail.Navigation.PushAsync(new WaitingListPage());
            }
            if (sender as Frame == btnAttendance)
            {
                await masterDetail.Detail.Navigation.PushAsync(new GPSAttendTabPage());
            }
            if (sender as Frame == btnOnlineClass)
            {
                await masterDetail.Detail.Navigation.PushAsync(new OnlineClassesPage());
            }
            if (sender as Frame == btnDiploma)
            {
                await masterDetail.Detail.Navigation.PushAsync(new CertificatesPage());
            }
            if (sender as Frame == btnExams)
            {
                await masterDetail.Detail.Navigation.PushAsync(new FreeExamsPage());
            }
            if (sender as Frame == btnMessages)
            {
                await masterDetail.Detail.Navigation.PushAsync(new MessaginPageTab());
            }
            if (sender as Frame == btnRequest)
            {
                await masterDetail.Detail.Navigation.PushAsync(new RequestListPage());
            }
        }
    }

}
