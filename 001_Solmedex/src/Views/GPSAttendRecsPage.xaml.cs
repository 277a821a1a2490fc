/*
 * Lists the user's attendance records for one day, which defaults to today. OnAppearing reloads
 * the list each time the page is shown with internet access, and a date-picker tap reloads it for
 * the picked day. Both paths go through GetAttends, which fills the list view and sets
 * FooterIsVisible when no records came back. The chosen day is kept in regDate, so returning to
 * the page reloads that same day.
 */
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    public partial class GPSAttendRecsPage : ContentPage
    {
        /// <summary>
        /// Read through BindingContext; true only after a load that returned no records.
        /// </summary>
        public bool FooterIsVisible { private set; get; } = false;
        /// <summary>
        /// Day whose records are shown; only its date part matters, because GetAttends formats it
        /// as yyyyMMdd.
        /// </summary>
        DateTime regDate = DateTime.Now;

        public GPSAttendRecsPage()
        {
            InitializeComponent();

            entDate.Text = GlobalFunctions.PersianDate(DateTime.Now.Date);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            var current = Connectivity.NetworkAccess;
            if (current == Xamarin.Essentials.NetworkAccess.Internet)
            {
                await GetAttends(regDate);
            }
            else
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }
        }

        async Task GetAttends(DateTime date)
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiCustomer apiCustomer = new ApiCustomer();
                // The date goes to the API as a zero-padded eight-digit yyyyMMdd string, so the
                // time of day is dropped.
                var attends = await apiCustomer.SelectAllAppAttendanceAsync(Settings.Branch_ID, Settings.Customer_ID, date.ToString("yyyyMMdd"), "no", Settings.AccessToken);
                AttendListView.ItemsSource = attends;
                FooterIsVisible = attends.Count == 0 ? true : false;
                // Setting BindingContext to null and then back to this makes the bindings read
                // FooterIsVisible again, since the property raises no change notification.
                BindingContext = null;
                BindingContext = this;

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // A message containing "401" sends the user to Login; other errors show the
                // exception text in a long message.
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

        private async void TapDatePicker_Tapped(object sender, EventArgs e)
        {
            Entry entryDate = entDate;
            // Nothing happens while the field is empty; otherwise ConvertPersianDate turns its
            // text back into a date that seeds the picker.
            if (entryDate.Text != "" && entryDate.Text != null)
            {
                var date = entryDate.Text;
                var bdate = GlobalFunctions.ConvertPersianDate(date);
                var myDatePicker = new MyDatePicker(bdate);
                var result = await myDatePicker.Show();
                DateTime _now = DateTime.Now;
                // The picked day is combined with the current time of day; only the day reaches
                // the API, so the time does not affect the query.
                regDate = new DateTime(result.Year, result.Month, result.Day, _now.Hour, _now.Minute, _now.Second);
                entryDate.Text = GlobalFunctions.PersianDate(result);
                await GetAttends(regDate);
            }
        }
    }
}
