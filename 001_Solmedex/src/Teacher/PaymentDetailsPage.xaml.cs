/*
 * Shows the breakdown of a single personnel payment and lets the teacher accept or reject it. The
 * caller must set BindingContext to a PersonelPayment before the page appears, because its
 * PersonelPayments_ID is used for loading the details and for both decisions. Each decision goes
 * through ApiCustomer.ConfirmPaymentAsync with a status code ("1" to accept, "2" to reject). On
 * success it updates the bound payment's TeacherConfirmed flag to the same value, rebinds the page
 * and broadcasts "RefreshPersPayment" through MessagingCenter to any subscriber.
 */
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using Solmedex.Views;
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentDetailsPage : ContentPage
    {
        /// <summary>
        /// Details are fetched only on the first appearance, not each time the page returns to the
        /// front.
        /// </summary>
        bool _firstAppearance = true;

        public PaymentDetailsPage()
        {
            InitializeComponent();
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    await GetPaymentDetails();
                }
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        async Task GetPaymentDetails()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiTeacher apiTeacher = new ApiTeacher();
                // Throws when BindingContext is not a PersonelPayment; the catch below then shows
                // the generic error.
                var payModel = await apiTeacher.SelectPersonelPaymentDetailsAsync((BindingContext as PersonelPayment).PersonelPayments_ID.ToString(), Settings.AccessToken);
                PaymentDetailListView.ItemsSource = payModel;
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
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        /// <summary>
        /// Accept handler: asks for a yes/no confirmation first and does nothing if the user
        /// declines.
        /// </summary>
        async void Handle_Clicked(object sender, EventArgs e)
        {
            var result = await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر");
            if (!result) return;

            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiCustomer apiCustomer = new ApiCustomer();
                // Status "1" marks acceptance, and the literal "no" is sent as the description
                // because acceptance asks the user for none.
                var response = await apiCustomer.ConfirmPaymentAsync((BindingContext as PersonelPayment).PersonelPayments_ID.ToString(), "1", Settings.AccessToken, "no");
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (response.IsSuccessStatusCode)
                {
                    var payment = BindingContext as PersonelPayment;
                    // The local flag mirrors the status that was sent, and BindingContext is
                    // cleared and restored so bindings pick up the change.
                    payment.PersonelPayments_TeacherConfirmed = 1;
                    BindingContext = null;
                    BindingContext = payment;
                    MessagingCenter.Send(this, "RefreshPersPayment");
                    await DisplayAlert("پیام", "تایید محاسبه حقوق شما با موفقیت ثبت شد", "تایید");
                    return;
                }
                else
                {
                    // The error body is a JSON-encoded string, so escapes and surrounding quotes
                    // are removed before it is shown.
                    var msg = response.Content.ReadAsStringAsync().Result;
                    msg = msg.Replace("\\", "").Trim('"');
                    await DisplayAlert("خطا", msg, "تایید");
                }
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
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        /// <summary>
        /// Reject handler: GetDescPopup collects a reason, and a null result means the user
        /// cancelled, so nothing is sent.
        /// </summary>
        async void Handle_Clicked_1(object sender, EventArgs e)
        {
            GetDescPopup getDescPopup = new GetDescPopup();
            var result = await getDescPopup.Show();
            if (result == null) return;
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiCustomer apiCustomer = new ApiCustomer();
                // Status "2" marks rejection, and the user's text is sent as the description.
                var response = await apiCustomer.ConfirmPaymentAsync((BindingContext as PersonelPayment).PersonelPayments_ID.ToString(), "2", Settings.AccessToken, result);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (response.IsSuccessStatusCode)
                {
                    var payment = BindingContext as PersonelPayment;
                    payment.PersonelPayments_TeacherConfirmed = 2;
                    // Stores the reason locally so that the rebound page displays it without
                    // another fetch.
                    payment.PersonelPayments_Description = result;
                    BindingContext = null;
                    BindingContext = payment;
                    MessagingCenter.Send(this, "RefreshPersPayment");
                    await DisplayAlert("پیام", "عدم تایید محاسبه حقوق شما با موفقیت ثبت شد", "تایید");
                    return;
                }
                else
                {
                    var msg = response.Content.ReadAsStringAsync().Result;
                    msg = msg.Replace("\\", "").Trim('"');
                    await DisplayAlert("خطا", msg, "تایید");
                }
            }
            catch (Exception ex)
            {
                // A failure to connect or to read the response ends here; a message containing
                // "401" sends the user to the login page, and any other failure shows a long toast
                // that includes the exception text.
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
    }
}
