/*
 * Shows one exam registration's details and its payments, loading them once, on first appearance,
 * when the device reports internet access. GetExamPayments first fetches the registration record
 * by FID. It then passes that record's FreeExamDtl_ID, with the stored customer, branch and token,
 * to fetch the payments, fills ExamListView and sets the footer flag. The pay button pushes
 * CreditPaymentPage for the same FreeExamDtl_ID, and a "RefreshExamPayment" message from any
 * CreditPaymentPage reruns the load when online. Handle_Clicked reads _freeExamDetails, so it
 * depends on a load having succeeded first.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using Solmedex.Helpers;

namespace Solmedex.Student
{
    public partial class FreeExamDtlPage : ContentPage
    {

        /// <summary>
        /// Limits the load to the first OnAppearing, so returning from a pushed page such as
        /// CreditPaymentPage does not fetch again.
        /// </summary>
        private bool _firstAppearance = true;
        public FreeExamDtlPage(string feId)
        {
            InitializeComponent();

            FID = feId;

            // A null source filter means a message from any CreditPaymentPage instance triggers
            // the reload. The task is started without being awaited, so any failure goes only
            // through GetExamPayments' own catch.
            MessagingCenter.Subscribe<CreditPaymentPage>(this, "RefreshExamPayment", (sender) =>
            {
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    GetExamPayments().ConfigureAwait(true);
                }
            }, null);
        }

        public FreeExamDetails _freeExamDetails { get; set; }
        public string FID { get; set; }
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
                    await GetExamPayments();
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        private async Task GetExamPayments()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var apiStudent = new Solmedex.Services.ApiStudent();
                _freeExamDetails = await apiStudent.SelectFreeExamDetailsAsync(FID, Settings.AccessToken);
                // Payments are keyed by the FreeExamDtl_ID from the details record, not by FID
                // directly, so this call needs the previous one to succeed.
                var data = await apiStudent.SelectExamPaymentsAsync(Settings.Customer_ID, Settings.Branch_ID, _freeExamDetails.FreeExamDtl_ID.ToString(), Settings.AccessToken);
                ExamListView.ItemsSource = data;
                // The footer shows only when the list is empty: 0 payments gives true, 2 gives
                // false.
                FooterIsVisible = data.Count == 0;

                // The properties raise no change notification, so clearing BindingContext and
                // setting it back to this makes the bindings re-read FooterIsVisible and
                // _freeExamDetails.
                BindingContext = null;
                BindingContext = this;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // An exception whose message contains "401" pushes the Login page. Any other
                // exception shows a long toast with the exception text appended.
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
            // Uses the registration id from the last successful load, with "exam" as the payment
            // type.
            var creditPaymentPage = new CreditPaymentPage(_freeExamDetails.FreeExamDtl_ID.ToString(), "exam");
            await Navigation.PushAsync(creditPaymentPage);
        }

    }
}
