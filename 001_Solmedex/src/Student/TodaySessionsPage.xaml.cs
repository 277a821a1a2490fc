/*
 * Shows the student's class sessions for the current day and lets the student confirm or decline
 * each one. On first appearance with internet, GetSessions loads the sessions for the stored
 * customer and branch into MySessionList and sets FooterIsVisible for an empty result. Tapping a
 * row asks yes or no and posts the answer. On success it replaces that row in MySessionList so the
 * list redraws it. Both network paths show the shared loading overlay and open the login page when
 * the error message contains 401.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TodaySessionsPage : ContentPage
    {

        public string ClassID { get; set; }

        /// <summary>
        /// متغیری که نمایش متن
        /// "موردی برای گفتن وجود ندارد
        /// را کنترل کند. اگر داده ای
        /// وجود داشته باشد
        /// عنوان مخفی می گردد
        /// و بالعکس
        /// </summary>
        public bool FooterIsVisible { get; private set; } = false;


        /// <summary>
        /// کلاس جلسات در روز جاری
        /// </summary>
        public ObservableCollection<ClassSessionStudents> MySessionList { get; private set; }


        /// <summary>
        /// Cleared before any fetch, so returning to this page never reloads the list, even when
        /// the first attempt only found no internet.
        /// </summary>
        private bool _firstAppearance = true;

        public TodaySessionsPage()
        {
            InitializeComponent();
        }




        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (_firstAppearance)
            {
                _firstAppearance = false; // at end of first appearance

                var networkAccess = Connectivity.NetworkAccess;
                if (networkAccess == NetworkAccess.Internet)
                {

                    await GetSessions();
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }


        }

        private async Task GetSessions()
        {
            try
            {
                // The overlay must be hidden on both the success path and the catch path,
                // otherwise it stays on screen.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent stuApi = new ApiStudent();
                var sessions = await stuApi.SelectTodaySessionsAsync(Settings.Customer_ID,Settings.Branch_ID,Settings.AccessToken);
                MySessionList = new ObservableCollection<ClassSessionStudents>(sessions);

                // Zero sessions gives true, which shows the nothing-to-say text; any session hides
                // it.
                FooterIsVisible = (sessions.Count == 0);

                Device.BeginInvokeOnMainThread(() =>
                {
                    SessionsListView.ItemsSource = MySessionList;
                });

                // These properties raise no change notification, so clearing and resetting the
                // binding context is what makes the XAML bindings reread values such as
                // FooterIsVisible.
                BindingContext = null;
                BindingContext = this;

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // An authorization failure is recognised only by the text 401 appearing in the
                // exception message.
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

        private async void Tapped(object sender, ItemTappedEventArgs e)
        {

            ClassSessionStudents session = e.Item as ClassSessionStudents;
            bool result = await DisplayAlert("اخطار", $"آیا برگزاری دوره {session.Course_Name} را تایید می نمایید؟", "بله", "خیر");
            // The answer is posted either way: yes is sent as "1" and no as "0", so declining is
            // also recorded on the server.
            var confirm = result ? "1" : "0";

            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent api = new ApiStudent();
                HttpResponseMessage response = await api.SessionConfirmAsync(session.ClassSessions_ID.ToString(), confirm,Settings.AccessToken);
                if (response.IsSuccessStatusCode)
                {
                    // The row is looked up by ClassSessions_ID; if no matching row is in the list,
                    // nothing changes locally.
                    var found = MySessionList.FirstOrDefault(x => x.ClassSessions_ID == session.ClassSessions_ID);
                    if (found != null)
                    {
                        session.ClassSessions_StudentConfirmed = result; // switch confirm
                        var index = MySessionList.IndexOf(found);
                        // Assigning through the indexer raises a Replace change on the
                        // ObservableCollection, which makes the list view redraw the row with its
                        // new confirmation state.
                        MySessionList[index] = session;
                    }

                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("عملیات مورد نظر متاسفانه به علت بروز خطا انجام نشد");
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
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message );
                }
            }

        }
    }
}
