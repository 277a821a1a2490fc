/*
 * Shows the payment summary and payment history of one waiting-list entry and lets the student pay
 * what remains. GetWaitinglist fetches the entry and formats its amounts into the Lbl properties.
 * It then loads the payments into PaymentsListView and works out CanPayment and FooterIsVisible.
 * It runs on first appearance and again whenever a CreditPaymentPage sends RefreshWaitPayment, so
 * the figures update after a payment. The pay button opens CreditPaymentPage for the same entry.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Essentials;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitPaymentsPage : ContentPage
    {

        private string waitID;
        WaitingList regModel;

        /// <summary>
        /// These hold preformatted text for the bindings; they raise no change notification, so new
        /// values reach the view only through the BindingContext reset in GetWaitinglist.
        /// </summary>
        public string LblRegistration_Salary { get; private set; }
        public string LblRegistration_Stuff { get; private set; }
        public string LblRegistration_Discount { get; private set; }
        public string LblTax { get; private set; }
        public string LblForceTax { get; private set; }
        public string LblCancelWage { get; private set; }
        public string LblRegistration_FinalSalary { get; private set; }
        public string LblRegistration_Paid { get; private set; }
        public string LblRegistration_Remain { get; private set; }
        public string LblCourseName { get; set; }



        /// <summary>
        /// True only when the final price is positive, the entry is not yet registered and some
        /// amount remains.
        /// </summary>
        public bool CanPayment { get; set; }




        /// <summary>
        /// متغیری که نمایش متن
        /// "موردی برای گفتن وجود ندارد
        /// را کنترل کند. اگر داده ای
        /// وجود داشته باشد
        /// عنوان مخفی می گردد
        /// و بالعکس
        /// </summary>
        public bool FooterIsVisible { get; private set; } = false;

        private bool _firstAppearance = true;

        public WaitPaymentsPage()
        {
            InitializeComponent();
        }

        public WaitPaymentsPage(string waitID) : this()
        {
            this.waitID = waitID;
            // The subscription is made in this constructor, so only pages built with an id listen
            // for refreshes. It reloads only when internet is available and shows no message
            // otherwise.
            MessagingCenter.Subscribe<CreditPaymentPage>(this, "RefreshWaitPayment", (sender) =>
            {
                var networkAccess = Connectivity.NetworkAccess;
                if (networkAccess == NetworkAccess.Internet)
                {
                    // The returned task is not awaited; any failure is handled by the catch inside
                    // GetWaitinglist.
                    GetWaitinglist(waitID).ConfigureAwait(true);
                }

            });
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

                    await GetWaitinglist(waitID);
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }



        private async Task GetWaitinglist(string wID)
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent apiStudent = new ApiStudent();

                regModel = await apiStudent.SelectWaitingListAsync(wID, Settings.AccessToken);

            // If the entry comes back null, the labels and list keep their previous content and
            // only the overlay is hidden.
            if (regModel != null)
                {
                    LblCourseName = regModel.Course_Name;
                    LblRegistration_Salary = regModel.WaitingList_Salary.ToString("N0");
                    LblRegistration_Stuff = regModel.WaitingList_Stuff.ToString("N0");
                    LblRegistration_Discount = regModel.WaitingList_Discount.ToString("N0");
                    LblRegistration_FinalSalary = regModel.WaitingList_FinalSalary.ToString("N0");
                    // The paid amount is final price minus remainder, e.g. a final price of
                    // 1,500,000 with 400,000 remaining gives 1,100,000.
                    var paid = (regModel.WaitingList_FinalSalary - regModel.WaitingList_Remain).ToString("N0");
                    LblRegistration_Paid = paid;
                    LblRegistration_Remain = regModel.WaitingList_Remain.ToString("N0");

                    var data = await apiStudent.SelectWaitPaymentsAsync(wID, Settings.AccessToken);

                    PaymentsListView.ItemsSource = data;


                    // With final 1,500,000, not registered and 400,000 remaining, payment is
                    // enabled; a remainder of 0 or a registered entry disables it.
                    if (regModel.WaitingList_FinalSalary > 0 && regModel.WaitingList_Registered == false && regModel.WaitingList_Remain > 0)
                    {
                        CanPayment = true;
                    }
                    else
                    {
                        CanPayment = false;
                    }
                    FooterIsVisible = (data.Count == 0);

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
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        /// <summary>
        /// Passes the same id with the "wait" marker; the RefreshWaitPayment subscription made in
        /// the constructor listens for that page's refresh message.
        /// </summary>
        private async void Handle_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new CreditPaymentPage(waitID, "wait"));
        }

    }
}
