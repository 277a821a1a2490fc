/*
 * Each time the page appears, it loads the signed-in customer's credit payments into
 * PaymentsListView, but only when the device reports internet access; otherwise it shows a short
 * toast. The fetch shows a loading dialog and passes the customer, branch and access token from
 * Settings to ApiStudent. It then rebinds the page so FooterIsVisible is read again. If anything
 * fails, the dialog is hidden, and the page either pushes Login when the exception message
 * contains 401 or shows a long toast.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Solmedex.Helpers;
using Solmedex.Services;

namespace Solmedex.Student
{
    public partial class CreditHistoryPage : ContentPage
    {
        public bool FooterIsVisible { get; private set; }

        public CreditHistoryPage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                await GetPayments();
            }
            else
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }
        }

        async Task GetPayments()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent apiStudent = new ApiStudent();
                var payments = await apiStudent.SelectCreditPaymentsAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
                PaymentsListView.ItemsSource = payments;
                // True only for an empty list, so the footer appears only when no payments came
                // back.
                FooterIsVisible = payments.Count == 0;

                // FooterIsVisible raises no change notification, so the context is cleared and set
                // again to make the bindings read it anew.
                BindingContext = null;
                BindingContext = this;

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // Any exception message containing 401 is treated as a rejected token and leads to
                // Login instead of the generic error toast.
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
