/*
 * Shows the teacher's personnel payment records in a list, with totals of the payable, paid and
 * remaining amounts. The records are fetched on the page's first appearance, and only if the
 * device reports internet access. After that, a "RefreshPersPayment" message sent by
 * PaymentDetailsPage reloads them. Tapping a row opens PaymentDetailsPage with that row's payment
 * as its binding context.
 */
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    public partial class PaymentsPage : ContentPage
    {
        /// <summary>
        /// Makes OnAppearing load data only once, so coming back from a pushed page does not fetch
        /// again.
        /// </summary>
        private bool _firstAppearance = true;
        /// <summary>
        /// The formatted totals and the footer flag are exposed for binding but raise no change
        /// notification, so GetPayments resets BindingContext to refresh them.
        /// </summary>
        public string FinalSalary { get; private set; }
        public string Paid { get; private set; }
        public string Remain { get; private set; }

        public bool FooterIsVisible
        {
            get; private set;
        }
        public PaymentsPage()
        {
            InitializeComponent(); 
            MessagingCenter.Subscribe<PaymentDetailsPage>(this, "RefreshPersPayment", (sender) =>
            {
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    // The reload starts without being awaited, and only when online; refresh
                    // requests made while offline are dropped.
                    GetPayments().ConfigureAwait(true);
                }
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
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
        }

        private async System.Threading.Tasks.Task GetPayments()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher apiTeacher = new ApiTeacher();

                // The IDs and token come from the stored session settings. A null result leaves
                // the previous list and totals in place.
                var payModel = await apiTeacher.SelectAllPersonelPaymentAsync(Helpers.Settings.Branch_ID, Helpers.Settings.Customer_ID, Helpers.Settings.AccessToken);
                if (payModel != null)
                {

                    // "N0" rounds to whole units and adds group separators. For example, payable
                    // values of 1200000 and 300000 sum to "1,500,000" in a culture that groups
                    // with commas.
                    FinalSalary = payModel.Sum(x => x.Payable).ToString("N0");
                    Paid = payModel.Sum(x => x.PricePaying).ToString("N0");
                    Remain = payModel.Sum(x => x.Remained).ToString("N0");
                    PaymentsListView.ItemsSource = payModel;
                    FooterIsVisible = payModel.Count == 0;
                    // Setting the context to null and then back to this makes every binding
                    // re-read the properties.
                    BindingContext = null;
                    BindingContext = this;
                }

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception e)
            {
                // The loading page is hidden first so it does not stay over the Login page or the
                // error toast.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // An exception whose message contains "401" sends the user to the Login page. Any
                // other failure shows a long generic error toast.
                if (e.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        async void Handle_Clicked(object sender, EventArgs e)
        {
            var frame = sender as Frame;
            // The tapped Frame's BindingContext is the row's PersonelPayment, which becomes the
            // details page's binding context.
            var SelectedPay = frame.BindingContext as PersonelPayment;

            PaymentDetailsPage detailsPage = new PaymentDetailsPage
            {
                BindingContext = SelectedPay
            };
            await Navigation.PushAsync(detailsPage);
        }
    }
}
