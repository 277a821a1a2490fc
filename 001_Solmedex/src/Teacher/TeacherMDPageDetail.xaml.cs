/*
 * Dashboard page for a teacher. On its first appearance, and again whenever an AvatarUploader
 * sends "RefreshAvatar" while online, it fetches the customer record, teacher statistics, today's
 * sessions and the message count, then writes them into the header labels and avatar image. Tiles
 * and buttons push the classes, salary, check-in, online-class, attendance, messages and request
 * pages. The profile-editing entry points act only when Settings.CanEditProfile is "1". The menu
 * button calls the toggle action handed in by the owner, so this page never opens the menu itself.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Solmedex.Model.Tables;
using Solmedex.Services;
using Solmedex.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;
using Settings = Solmedex.Helpers.Settings;

namespace Solmedex.Teacher
{
    public partial class TeacherMDPageDetail : ContentPage
    {
        /// <summary>
        /// Limits the automatic load to the first OnAppearing, so returning from a pushed page does
        /// not fetch the data again.
        /// </summary>
        private bool _firstAppearance = true;
        public TeacherMDPageDetail(Action onToggleRequest)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The owner supplies the toggle action, so the page needs no reference to the
            // surrounding master-detail page.
            btnMenu.Clicked += (s, e) => onToggleRequest();
            // Reloads after a new avatar upload and is skipped silently when offline. The returned
            // task is not awaited, so the handler returns before the data arrive.
            MessagingCenter.Subscribe<AvatarUploader>(this, "RefreshAvatar", (sender) =>
            {
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    GetProfileInfo().ConfigureAwait(true);
                }
            }
           );
        }
        private async void ImageHandle_Tapped(object sender, EventArgs e)
        {
            // Any value other than exactly "1", including null, leaves the avatar unchanged.
            if (Settings.CanEditProfile != "1") return;
            AvatarUploader avatarUploader = new AvatarUploader();
            await avatarUploader.Show();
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
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }

            // Runs after the awaited load, so it executes once the fetch has finished or failed.
            base.OnAppearing();
        }

        /// <summary>
        /// Errors from any of the calls, including a non-numeric Customer_ID in long.Parse, end in
        /// the catch, which hides the loading overlay before reacting.
        /// </summary>
        private async Task GetProfileInfo()
        {
            try
            {

                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiCustomer apiCustomer = new ApiCustomer();
                Pub_Customer customer = await apiCustomer.SelectCustomerAsync(long.Parse(Settings.Customer_ID), Settings.AccessToken);
                // A null customer skips every label update and leaves the earlier values on
                // screen, but the overlay is still hidden below.
                if (customer != null)
                {
                    ApiTeacher apiTeacher = new ApiTeacher();
                    var statistic = await apiTeacher.GetTeacherStatisticsAsync(Settings.Company_ID, Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
                    lblClassCount.Text = statistic["ClassCount"].ToString();
                    lblMsgCount.Text = statistic["MsgCount"].ToString();
                    ApiBase apiBase = new ApiBase();
                    await apiBase.GetCompanyMoneyUnitAsync(Settings.Company_ID);

                    var sessions = await apiTeacher.SelectTodaySessionsAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
                    lblSessionCount.Text = sessions.Count.ToString();

                    ApiUsers apiUsers = new ApiUsers();
                    // Overwrites the MsgCount from the statistics call with the user's message
                    // count, so the label ends up showing this value.
                    int MsgCount = await apiUsers.SelectUserMessagesCountAsync(Settings.User_ID, "1", Settings.Company_ID, "0", "0", Settings.AccessToken);
                    lblMsgCount.Text = MsgCount.ToString();

                    lblCustomerName.Text = customer.Customer_FName + " " + customer.Customer_LName;
                    string picPath = "Avatar.png";
                    // A null or empty picture name falls back to the bundled Avatar.png. Otherwise
                    // the name is appended to the site URL, so picture "p.jpg" gives Web_URL +
                    // "/Files/p.jpg".
                    if (!string.IsNullOrEmpty(customer.Customer_Picture))
                    {
                        picPath = Settings.Web_URL + "/Files/" + customer.Customer_Picture;
                    }
                    CustomerPic.Source = picPath;
                }
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // An authorization failure is detected only by "401" appearing in the exception
                // text, and it pushes the login page onto this page's stack.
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

        private async void Handle_Tapped(object sender, EventArgs e)
        {
            if (Settings.CanEditProfile != "1") return;

            await Navigation.PushAsync(new EditProfile());
        }

        private async void btnEdit_ClickedAsync(object sender, EventArgs e)
        {
            if (Settings.CanEditProfile != "1") return;

            await Navigation.PushAsync(new EditProfile());

        }

        private async void Button_ClickedAsync(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new TeacherClassesPage());
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Pushes onto the Detail navigation of the app's master-detail root rather than onto
            // this page's own stack. With any other root page, nothing happens.
            MasterDetailPage masterDetail = Application.Current.MainPage as MasterDetailPage;
            if (masterDetail is null)
                return;

            // Each check compares the tapped frame by reference with a named frame, and a sender
            // that matches none pushes nothing.
            if (sender as Frame == btnClasses)
            {
                await masterDetail.Detail.Navigation.PushAsync(new TeacherClassesPage());
            }
            if (sender as Frame == btnSalary)
            {
                await masterDetail.Detail.Navigation.PushAsync(new PaymentsPage());
            }
            if (sender as Frame == btnCheckIn)
            {
                await masterDetail.Detail.Navigation.PushAsync(new GPSAttendTabPage());
            }
            if (sender as Frame == btnOnlineClass)
            {
                await masterDetail.Detail.Navigation.PushAsync(new OnlineClassesPage());
            }
            if (sender as Frame == btnAttendance)
            {
                await masterDetail.Detail.Navigation.PushAsync(new TodaySessionsPage());
            }
            if (sender as Frame == btnMessages)
            {
                await masterDetail.Detail.Navigation.PushAsync(new Solmedex.Messaging.MessaginPageTab());
            }
            if (sender as Frame == btnRequest)
            {
                await masterDetail.Detail.Navigation.PushAsync(new Solmedex.Requests.RequestListPage());
            }
        }
    }
}
