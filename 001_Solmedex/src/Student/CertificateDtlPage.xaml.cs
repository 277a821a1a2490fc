/*
 * Loads one issued certificate by its ID and lets the user pay for it or download its PDF. The
 * first appearance fetches the record through ApiStudent into CertificateIssue, then rebinds the
 * page so the XAML picks it up. Two MessagingCenter subscriptions tie it to other code: a
 * "RefreshCertPayment" message from CreditPaymentPage reloads the record, and a "DownloadFinished"
 * message, which this page sends to itself when a download completes, shows an alert. The payment
 * and download handlers read CertificateIssue, so they rely on a load having succeeded first.
 */
using Plugin.DownloadManager.Abstractions;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    public partial class CertificateDtlPage : ContentPage
    {
        public bool FooterIsVisible { get; private set; }

        /// <summary>
        /// Filled by GetCertificatePayments. It stays null until a load succeeds, and the payment
        /// and download handlers dereference it.
        /// </summary>
        public Edu_CertificateIssue CertificateIssue { get; set; }
        /// <summary>
        /// Certificate ID passed in by the list page, used as the key for every fetch.
        /// </summary>
        public string CertID { get; set; }
        /// <summary>
        /// Keeps OnAppearing from reloading each time the page comes back into view, for example on
        /// returning from CreditPaymentPage. Later reloads come through the "RefreshCertPayment"
        /// message instead.
        /// </summary>
        bool _firstAppearance = true;
        public CertificateDtlPage(string cId)
        {
            InitializeComponent();
            CertID = cId;

            // After a payment on CreditPaymentPage, that page's message triggers a fresh fetch so
            // the certificate reflects the new state, but only while online.
            MessagingCenter.Subscribe<CreditPaymentPage>(this, "RefreshCertPayment", (sender) =>
            {
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                    GetCertificatePayments().ConfigureAwait(true);
            });
            // The trailing `this` is the source filter, so only "DownloadFinished" messages sent
            // by this same page instance are handled. The alert is marshalled to the main thread
            // because the message comes from the download status callback.
            MessagingCenter.Subscribe<CertificateDtlPage>(this, "DownloadFinished", (sender) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.DisplayAlert("پیام", "دانلود انجام شد", "تایید");

                });
            }, this);
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                    await GetCertificatePayments();
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }
        async Task GetCertificatePayments()
        {
            try
            {
                // Each load builds a new loading page before showing it. Every exit, on success or
                // failure, must call HideLoadingPage.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());

                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent apiStudent = new ApiStudent();

                CertificateIssue = await apiStudent.SelectCertificateIssueAsync(CertID, Settings.AccessToken);

                // The footer is always shown once a record has loaded, unlike the list pages where
                // it depends on an empty result.
                FooterIsVisible = true;

                // FooterIsVisible and CertificateIssue raise no change notification, so clearing
                // and reassigning BindingContext makes every binding re-read them.
                BindingContext = null;
                BindingContext = this;

                DependencyService.Get<ILodingPageService>().HideLoadingPage();

            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // A 401 in the exception text is treated as an expired token and sends the user to
                // Login. Any other error is shown with its message appended.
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

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            // Passes the issue ID and the "cert" kind to the payment page. That page later sends
            // "RefreshCertPayment" back to refresh this one.
            await Navigation.PushAsync(new CreditPaymentPage(CertificateIssue.CertificateIssue_ID.ToString(), "cert"));
        }

        private void BtnDownload_Clicked(object sender, EventArgs e)
        {
            var current = Connectivity.NetworkAccess;
            if (current != NetworkAccess.Internet)
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
                return;
            }
            try
            {
                var fileName = CertificateIssue.CertificateIssue_PDFFile;

                // Finds the progress label by name from the StackLayout that holds the tapped
                // button, so the button must sit directly inside that layout.
                Label lblPercent = (Label)((sender as Button).Parent as StackLayout).FindByName("lblPercent");

                if (fileName != "")
                {
                    // The download URL is Settings.Web_URL + "/Files/" + the PDF file name stored
                    // on the certificate.
                    Solmedex.Helpers.Downloader downloader = new Solmedex.Helpers.Downloader(Settings.Web_URL + "/Files/" + fileName);
                    
                    downloader.File.PropertyChanged += (sender1, e1) =>
                    {
                        // Status changes only toggle the progress label. COMPLETED also sends
                        // "DownloadFinished" to trigger the alert subscribed in the constructor,
                        // while CANCELED and FAILED just hide the label.
                        if (e1.PropertyName == nameof(IDownloadFile.Status))
                        {
                            switch (((IDownloadFile)sender1).Status)
                            {
                                case DownloadFileStatus.COMPLETED:
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        lblPercent.IsVisible = false;
                                    });
                                    MessagingCenter.Send(this, "DownloadFinished");
                                    break;
                                case DownloadFileStatus.CANCELED:
                                case DownloadFileStatus.FAILED:
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        lblPercent.IsVisible = false;
                                    });
                                    break;
                                default:
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        lblPercent.IsVisible = true;
                                    });
                                    break;
                            }
                        }

                        if (e1.PropertyName == nameof(IDownloadFile.TotalBytesWritten) || e1.PropertyName == nameof(IDownloadFile.TotalBytesExpected))
                        {
                            var totalsize = (sender1 as Plugin.DownloadManager.Abstractions.IDownloadFile)?.TotalBytesExpected;
                            var writtensize = (sender1 as Plugin.DownloadManager.Abstractions.IDownloadFile)?.TotalBytesWritten;
                            // The check guards against dividing by zero, and a null total also
                            // fails this lifted comparison. For example, 512 of 2048 bytes written
                            // gives 512/2048*100 = 25, shown as "25 %".
                            if (totalsize > 0)
                            {
                                double percentage = Math.Round((((float)writtensize / totalsize * 100)).Value);
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    lblPercent.Text = percentage.ToString() + " %";
                                });
                            }
                        }
                    };
                    // The event handler is attached before the download starts, so no early status
                    // change is missed.
                    downloader.StartDownloading(mobileNetworkAllowed: true);
                }

            }
            catch (Exception ex)
            {
                // No loading page is shown by this handler, so hiding it here has no counterpart.
                // The error text is appended to a fixed prefix.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }
        }
    }
}
