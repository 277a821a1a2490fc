/*
 * Lets a student top up account credit through an online bank gateway, then checks the payment's
 * outcome when the page shows again. On each appearance with internet, GetCredits loads the
 * current balance and the branch's gateways, and CheckPayment runs if an order has been started.
 * Handle_Clicked validates the amount and gateway, registers the payment with the server, keeps
 * the returned order ID in OrderID and opens the payment page in the external browser. OldOrderID
 * records the last confirmed order, so a confirmed payment is announced once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Solmedex.Helpers;
using Solmedex.Services;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Xamarin.Essentials;

namespace Solmedex.Student
{
    public partial class IncCreditPage : ContentPage
    {
        /// <summary>
        /// OrderID holds the order from the last top-up request and stays set after the browser
        /// opens. OldOrderID takes its value only once that order is confirmed, and CheckPayment
        /// compares the two to skip re-checking.
        /// </summary>
        string OrderID = "", OldOrderID = "";

        public IncCreditPage()
        {
            InitializeComponent();

            // This unit text and the minimum in Handle_Clicked both switch on Settings.MoneyUnit:
            // "0" selects the 10,000 form and any other value the 1000 form, so the two must
            // change together.
            var unit = Settings.MoneyUnit == "0" ? "10,000 ریال" : "1000 تومان";
            lblDesc.Text = "توجه: حداقل پرداخت جهت افزایش اعتبار مبلغ " + unit + " می باشد";
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                // GetCredits is awaited before CheckPayment, so the balance shown is the one read
                // before the payment check in the same pass.
                await GetCredits();
                if (!string.IsNullOrEmpty(OrderID))
                {
                    await CheckPayment();
                }
            }
            else
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }
        }

        async Task GetCredits()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiCustomer apiCustomer = new ApiCustomer();
                string creditStr = await apiCustomer.GetCustomerCreditAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
                decimal credit;
                // The credit arrives as text; if it doesn't parse as a decimal, the label keeps
                // its previous text. N0 rounds to whole units and uses the current culture's group
                // separator, e.g. 1234567.8 becomes 1,234,568.
                if (decimal.TryParse(creditStr, out credit))
                {
                    lblCredit.Text = credit.ToString("N0") + " " + Settings.MoneyUnitText;
                }
                
                ApiBase apiBase = new ApiBase();
                List<Csh_Gateway> gateList = await apiBase.SelectAllGatewayAsync(Settings.Branch_ID);
                GatewayPicker.ItemsSource = gateList;
                // An empty gateway list leaves SelectedItem null, and Handle_Clicked rejects that.
                if (gateList.Count > 0)
                {
                    GatewayPicker.SelectedItem = gateList[0];
                }

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // A failure whose message contains "401" is treated as an expired session and
                // pushes Login; any other failure shows a generic error toast.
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

        /// <summary>
        /// The checks run in this order: connectivity, non-empty text, integer parse, minimum
        /// amount, chosen gateway, then user confirmation. Each failure alerts and returns before
        /// any server call.
        /// </summary>
        private async void Handle_Clicked(object sender, EventArgs e)
        {
            var current = Connectivity.NetworkAccess;
            if (current != NetworkAccess.Internet)
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
                return;
            }

            if (entAmount.Text == "")
            {
                await DisplayAlert("خطا", "مبلغ را وارد نمایید", "تایید");
                return;
            }

            int amount = 0;
            // The digits pass through PersianArabicNumberToEnglish before int.TryParse. Text that
            // still isn't an int, such as text with group separators or a value above
            // int.MaxValue, fails here.
            string _amount = GlobalFunctions.PersianArabicNumberToEnglish(entAmount.Text);
            if (!int.TryParse(_amount, out amount))
            {
                await DisplayAlert("خطا", "مبلغ را صحیح وارد نمایید", "تایید");
                return;
            }

            // Example: with MoneyUnit "0", an entry of 5000 is below 10000 and is rejected; with
            // any other unit, 5000 passes the 1000 minimum.
            var minPayment = Settings.MoneyUnit == "0" ? 10000 : 1000;
            if (amount < minPayment)
            {
                await DisplayAlert("خطا", "مبلغ وارد شده کمتر از حداقل پرداخت است", "تایید");
                return;
            }

            if (GatewayPicker.SelectedItem == null)
            {
                await DisplayAlert("خطا", "لطفا درگاه بانکی را انتخاب نمایید", "تایید");
                return;
            }

            bool result = await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر");
            if (!result) return;

            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                string gateId = (GatewayPicker.SelectedItem as Csh_Gateway).Gateway_ID.ToString();

                ApiStudent apiStudent = new ApiStudent();
                var response = await apiStudent.InsertOnlinePayAsync(Settings.Customer_ID, Settings.Branch_ID, gateId, amount.ToString(), Settings.AccessToken);

                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                if (response.IsSuccessStatusCode)
                {
                    // The body is read as text, and backslashes and surrounding double quotes are
                    // stripped; e.g. a body of "123" leaves OrderID as 123. That value goes into
                    // the payment URL and is later used by CheckPayment.
                    OrderID = response.Content.ReadAsStringAsync().Result;
                    OrderID = OrderID.Replace("\\", "").Trim(new Char[] { '\"' });

                    string url = Settings.Web_URL + "/Apps/Payment?OrderID=" + OrderID;
                    await Launcher.OpenAsync(new Uri(url));
                }
                else
                {
                    string msg = response.Content.ReadAsStringAsync().Result;
                    msg = msg.Replace("\\", "").Trim(new Char[] { '\"' });
                    await DisplayAlert("پیام", msg, "تایید");
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }
        }

        /// <summary>
        /// Looks up the payment behind OrderID. Only a confirmed payment updates OldOrderID, so an
        /// unconfirmed or missing one is queried again on each later appearance, until it is
        /// confirmed or a new order replaces it.
        /// </summary>
        async Task CheckPayment()
        {
            if (OldOrderID == OrderID)
            {
                return;
            }
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent apiStudent = new ApiStudent();
                Csh_OnlinePayment onlinePayment = await apiStudent.SelectOnlinePaymentAsync(OrderID, Settings.AccessToken);

                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                if (onlinePayment != null)
                {
                    if (onlinePayment.OnlinePayment_Confirmed)
                    {
                        OldOrderID = OrderID;
                        // Other subscribers are told to refresh their balance. This page's own
                        // label changes only when GetCredits runs on a later appearance.
                        MessagingCenter.Send(this, "RefreshCredit");
                        await DisplayAlert("پیام", "پرداخت با موفقیت انجام شد . کد پیگیری شما: " + onlinePayment.OnlinePayment_BankRef, "تایید");
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().ShortTime("متاسفانه پرداخت شما موفق نبود");
                    }
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("اطلاعات پرداخت یافت نشد");
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }
        }
    }
}
