/*
 * Shows the money side of one registration: the fee, discount, tax, paid and remaining amounts,
 * and the list of payments made. GetRegistration fetches the registration, formats each amount
 * into a string property, and then fetches the payments into the list. It rebinds the page to
 * itself so that the XAML reads the new values. It runs on the first appearance when online, and
 * again whenever CreditPaymentPage sends the RefreshRegPayment message. The payment button opens
 * CreditPaymentPage for this registration.
 */
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Solmedex.Student
{
    public partial class RegPayments : ContentPage
    {

        private bool _firstAppearance = true;

        RegistrationStudent regModel;
        /// <summary>
        /// The amount properties are set only inside GetRegistration and raise no change notice;
        /// the page picks them up because the binding context is reset afterwards.
        /// </summary>
        public string LblRegistration_Salary { get; private set; }
        public string LblRegistration_Stuff { get; private set; }
        public string LblRegistration_Discount { get; private set; }
        public string LblTax { get; private set; }
        public string LblForceTax { get; private set; }
        public string LblCancelWage { get; private set; }
        public string LblRegistration_FinalSalary { get; private set; }
        public string LblRegistration_Paid { get; private set; }
        public string LblRegistration_Return { get; private set; }

        public string LblRegistration_Remain { get; private set; }
        /// <summary>
        /// True when the payment list came back empty.
        /// </summary>
        public bool FooterIsVisible { get; private set; }

        /// <summary>
        /// True only while a positive amount remains to be paid.
        /// </summary>
        public bool CanPayment { get; set; }

        string RegID = "0";

        public RegPayments(string regID)
        {
            InitializeComponent();
            RegID = regID;
            // Clearing the selection after a tap keeps rows from staying highlighted and lets the
            // same row be tapped again.
            PaymentsListView.ItemTapped += (sender, e) =>{
                if (e.Item == null) return;
                if (sender is ListView lv) lv.SelectedItem = null;
            };
            // The subscription re-runs the whole load, loading overlay included, each time the
            // message arrives while internet access is reported.
            MessagingCenter.Subscribe<CreditPaymentPage>(this, "RefreshRegPayment",sender=> {
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    // Not awaited because the callback is not async; errors are still handled
                    // inside GetRegistration.
                    GetRegistration(RegID);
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
                    await GetRegistration(RegID);
                   
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }


        private async Task GetRegistration(string regID)
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent apiRegistration = new ApiStudent();
                regModel = await apiRegistration.GetRegistrationAsync(regID, Settings.AccessToken);
                // When no registration comes back, the payments are not fetched and the bindings
                // are left as they were.
                if (regModel!=null)
                {
                    LblRegistration_Salary = regModel.Registration_Salary.ToString("N0");
                    LblRegistration_Stuff = regModel.Registration_Stuff.ToString("N0");
                    LblRegistration_Discount = regModel.Registration_Discount.ToString("N0");
                    LblTax = regModel.Tax.ToString("N0");
                    LblForceTax = regModel.ForceTax.ToString("N0");
                    LblCancelWage = regModel.CancelWage.ToString("N0");
                    LblRegistration_FinalSalary = regModel.Registration_FinalSalary.ToString("N0");
                    LblRegistration_Paid = regModel.Registration_Paid.ToString("N0");
                    LblRegistration_Return = regModel.Registration_Return.ToString("N0");
                    LblRegistration_Remain = regModel.Registration_Remain.ToString("N0");
                    // Example: a remainder of 250000 enables payment, while 0 or a negative
                    // remainder disables it.
                    if (regModel.Registration_Remain > 0)
                    {
                        CanPayment = true;
                    }
                    else
                    {
                        CanPayment = false;
                    }

                    // A second request, made only once the registration is known, using the same
                    // token.
                    var data = await apiRegistration.SelectRegPaymentsAsync(regID, Settings.AccessToken);

                    PaymentsListView.ItemsSource = data;
                    FooterIsVisible = data.Count == 0;
                    // Setting null and then this makes every binding re-read the plain properties;
                    // assigning this alone would not change the context and would refresh nothing.
                    BindingContext = null;
                    BindingContext = this;

                }

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                if (ex.Message.Contains("401"))
                {
                    await this.Navigation.PushAsync(new Login());
                }
                else
                {
                    // The exception text is appended to the fixed message that is shown.
                    var messsge = "متاسفانه خطایی رخ داده است"+ ex.Message;
                    DependencyService.Get<IMessage>().LongTime(messsge);
                }

            }
        }

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            // "reg" is passed as given to CreditPaymentPage, together with the registration id.
            await this.Navigation.PushAsync(new CreditPaymentPage(RegID, "reg"));
        }
    }
}
