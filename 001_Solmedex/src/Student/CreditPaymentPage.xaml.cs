/*
 * Lets the user pay the outstanding balance of one record, identified by ID and Kind, out of the
 * customer's credit. Each time the page appears with internet access, GetData loads that record's
 * remaining amount into Remain, shows it, prefills the amount entry with it and then shows the
 * customer's credit. Kind picks both the lookup call and, after a successful payment, the
 * MessagingCenter message ("reg", "wait", "exam" or "cert"). Handle_Clicked checks the entered
 * amount against Remain, asks for confirmation, calls PayFromCreditAsync and returns to the
 * previous page on success. The click handler relies on GetData having filled Remain first.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Solmedex.Helpers;
using Solmedex.Services;

namespace Solmedex.Student
{
    public partial class CreditPaymentPage : ContentPage
    {
        string ID, Kind;
        /// <summary>
        /// Amount still payable, set by GetData. If Kind matches no case it stays 0 on first load,
        /// so every positive amount is then rejected as too large.
        /// </summary>
        decimal Remain;

        public CreditPaymentPage(string id, string kind)
        {
            InitializeComponent();
            ID = id;
            Kind = kind;
        }

        /// <summary>
        /// Runs on each appearance, so the data reloads when the user comes back to this page, for
        /// example from the Login page. With no internet, only a short message is shown and the
        /// labels keep their previous text.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                await GetData();
            }
            else
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }
        }

        async Task GetData()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent apiStudent = new ApiStudent();
                // A Kind outside the four cases leaves Remain unchanged.
                switch (Kind)
                {
                    case "reg":
                        Remain = (await apiStudent.GetRegistrationAsync(ID, Settings.AccessToken)).Registration_Remain;
                        break;
                    case "wait":
                        Remain = (await apiStudent.SelectWaitingListAsync(ID, Settings.AccessToken)).WaitingList_Remain;
                        break;
                    case "exam":
                        Remain = (await apiStudent.SelectFreeExamDetailsAsync(ID, Settings.AccessToken)).FreeExamDtl_Remain;
                        break;
                    case "cert":
                        Remain = (await apiStudent.SelectCertificateIssueAsync(ID, Settings.AccessToken)).CertificateIssue_Remain;
                        break;
                }
                // "N0" gives a grouped whole number for display, such as 1,234,567 in an English
                // culture, while "0" gives plain digits that the click handler can parse back.
                lblRemain.Text = Remain.ToString("N0") + " " + Settings.MoneyUnitText;
                entAmount.Text = Remain.ToString("0");

                ApiCustomer apiCustomer = new ApiCustomer();
                string creditStr = await apiCustomer.GetCustomerCreditAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
                decimal credit;
                // Credit arrives as text. If it does not parse, lblCredit keeps its previous text
                // and no error is shown.
                if (decimal.TryParse(creditStr, out credit))
                {
                    lblCredit.Text = credit.ToString("N0") + " " + Settings.MoneyUnitText;
                }

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // An authorization failure is recognised only by "401" appearing in the exception
                // message. It sends the user to the login page instead of showing the generic
                // error.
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

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            var current = Connectivity.NetworkAccess;
            if (current != NetworkAccess.Internet)
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
                return;
            }

            decimal amount;
            // Persian or Arabic digits are converted to English digits before parsing. A null
            // entry becomes "", which fails to parse, and zero or negative amounts are refused as
            // well.
            if (!decimal.TryParse(GlobalFunctions.PersianArabicNumberToEnglish(entAmount.Text ?? ""), out amount) || amount <= 0)
            {
                await DisplayAlert("خطا", "مبلغ را صحیح وارد نمایید", "تایید");
                return;
            }

            // Example: with Remain 500000, an entry of 600000 stops here, while 500000 passes.
            if (amount > Remain)
            {
                await DisplayAlert("خطا", "مبلغ وارد شده بیشتر از مبلغ قابل پرداخت است", "تایید");
                return;
            }

            bool result = await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر");
            if (!result) return;

            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent apiStudent = new ApiStudent();
                // The amount is sent as a whole-number string. The "0" format rounds any fraction,
                // so 1500.6 becomes "1501", and rounding can lift it slightly above Remain.
                var response = await apiStudent.PayFromCreditAsync(Settings.Customer_ID, Settings.Branch_ID, ID, Kind, amount.ToString("0"), Settings.AccessToken);

                // Hidden before either outcome is shown. If the call throws first, the catch hides
                // it instead.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                if (response.IsSuccessStatusCode)
                {
                    // Sends a message named for the kind so that subscribers can refresh the
                    // matching payment data. An unknown kind sends nothing but still shows
                    // success.
                    switch (Kind)
                    {
                        case "reg":
                            MessagingCenter.Send(this, "RefreshRegPayment");
                            break;
                        case "wait":
                            MessagingCenter.Send(this, "RefreshWaitPayment");
                            break;
                        case "exam":
                            MessagingCenter.Send(this, "RefreshExamPayment");
                            break;
                        case "cert":
                            MessagingCenter.Send(this, "RefreshCertPayment");
                            break;
                    }
                    await DisplayAlert("پیام", "پرداخت با موفقیت انجام شد", "تایید");
                    await Navigation.PopAsync();
                }
                else
                {
                    // .Result blocks until the body is read. Backslashes and surrounding double
                    // quotes are then stripped, so a JSON string body "text" is shown as text.
                    string msg = response.Content.ReadAsStringAsync().Result;
                    msg = msg.Replace("\\", "").Trim(new Char[] { '\"' });
                    await DisplayAlert("پیام", msg, "تایید");
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // The exception text is appended directly to the generic message.
                DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }
        }
    }
}
