/*
 * Lists the sessions of one free exam and registers the user into a chosen session. _freeExam is
 * not set by this class, so it must be assigned before the page first appears. GetExamSessions
 * reads its FreeExam_ID, and the tap handler reads its price. Sessions come from ApiBase without
 * an access token. Tapping a session's Frame takes the Edu_FreeExamSession bound to it. A
 * selectable session goes through confirmation and RegisterExamAsync with type "session", then
 * follows the same pay-or-details branching as FreeExamPage. A session that cannot be selected
 * only produces a toast.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using Solmedex.Helpers;
using System.Net.Http;

namespace Solmedex.Student
{
    public partial class FreeExamSessionPage : ContentPage
    {

        /// <summary>
        /// Limits the session fetch to the first OnAppearing.
        /// </summary>
        private bool _firstAppearance = true;
        public FreeExamSessionPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If this is still null when the page appears, reading FreeExam_ID throws a
        /// NullReferenceException. Its message has no "401", so the user sees the generic error
        /// toast.
        /// </summary>
        public FreeExams _freeExam { get; set; }
        public bool FooterIsVisible { get; private set; }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    await GetExamSessions();
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        private async Task GetExamSessions()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var apiBase = new Solmedex.Services.ApiBase();
                // This listing goes through ApiBase and passes no access token, unlike the
                // ApiStudent calls.
                var data = await apiBase.SelectAllFreeExamSessionAsync(_freeExam.FreeExam_ID.ToString());
                SessionListView.ItemsSource = data;
                // The footer shows only when the exam has no sessions: 0 sessions gives true.
                FooterIsVisible = data.Count == 0;

                // Clearing and resetting BindingContext makes the view re-read FooterIsVisible,
                // which raises no change notification.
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
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }

        async void Handle_Clicked(object sender, System.EventArgs e)
        {
            // The session is the item bound to the tapped Frame. This line and the CanSelect check
            // run before the try block.
            var selectedSession = (sender as Frame).BindingContext as Edu_FreeExamSession;
            // Only a session with CanSelect true leads to a request. Any other session gets a
            // toast with its Status appended and nothing is sent.
            if (selectedSession.CanSelect)
            {
                bool result = await DisplayAlert("اخطار", "آیا مایل به ثبت نام در این جلسه آزمون هستید؟", "بله", "خیر");
                if (!result) return;
                try
                {
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    var apiStudent = new Solmedex.Services.ApiStudent();
                    // The session id is sent with type "session", whereas FreeExamPage sends the
                    // exam id with type "exam".
                    var response = await apiStudent.RegisterExamAsync(Settings.Customer_ID, Settings.Branch_ID, selectedSession.FreeExamSession_ID.ToString(), "session", Settings.AccessToken);
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    if (response.IsSuccessStatusCode)
                    {
                        var retID = response.Content.ReadAsStringAsync().Result;
                        // Unquotes the returned id: "\"88\"" becomes 88 after the backslashes are
                        // removed and the quotes are trimmed.
                        retID = retID.Replace(@"\", "").Trim(new Char[] { '"' });
                        // The price comes from the parent _freeExam, not from the selected
                        // session.
                        if (_freeExam.FreeExam_Price > 0)
                        {
                            bool ret = await DisplayAlert("پیام", " ثبت نام شما بصورت موقت و تایید نشده ثبت شد. جهت تایید خودکار حداقل شهریه را پرداخت نمایید", "پرداخت", "تایید");
                            if (ret)
                            {
                                // The returned registration id is paid with type "exam", even
                                // though the registration was made with type "session".
                                await Navigation.PushAsync(new CreditPaymentPage(retID, "exam"));
                            }
                            else
                            {
                                await Navigation.PushAsync(new FreeExamDtlPage(retID)); 
                            }
                        }
                        else
                        {
                            await DisplayAlert("پیام", "ثبت نام آزمون شما بصورت موقت ثبت شد و منتظر تایید می باشد", "تایید");
                            await Navigation.PushAsync(new FreeExamDtlPage(retID));
                        }

                    }
                    else
                    {
                        // The failure body is unquoted the same way and shown as the dialog text.
                        var msg = response.Content.ReadAsStringAsync().Result;
                        msg = msg.Replace(@"\", "").Trim(new Char[] { '"' });
                        await DisplayAlert("پیام", msg, "تایید");
                    }
                }
                catch (Exception ex)
                {
                    // Hides the loader again in case the exception occurred before the hide call
                    // above.
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
            else
            {
                DependencyService.Get<IMessage>().ShortTime("این جلسه قابل انتخاب نمی باشد. وضعیت: " + selectedSession.Status);
                return;
            }
        }

    }
}
