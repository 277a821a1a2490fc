/*
 * Runs an attendance report for one branch, with an optional date range and an optional person
 * filter, and lists the resulting records. On first appearance with internet access, the user's
 * branches are loaded into the picker; a branch must be chosen before reporting or picking a
 * person. The report button also switches modes through its own text. After a non-empty report it
 * hides the filter and offers to show it again, and pressing it then reopens the filter without
 * querying. Dates and person are nullable, and the clear buttons reset them to null. In the
 * request they become the string "null" for a missing date and "0" for no person. Errors show a
 * toast, except messages containing "401", which open the login page.
 */
using Plugin.Settings;
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using Solmedex.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendReportPage : ContentPage
    {
        /// <summary>
        /// True only when the last report returned no rows. It has no change notification, so the
        /// page re-binds after setting it.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        /// <summary>
        /// Both bounds default to today. A null bound is sent to the API as the literal text
        /// "null".
        /// </summary>
        DateTime? BeginDate = DateTime.Now.Date;
        DateTime? EndDate = DateTime.Now.Date;
        /// <summary>
        /// Null means all people; it is sent as customer id "0".
        /// </summary>
        BranchCustomer Customer = null;
        TaskCompletionSource<bool> _tcs = null;
        bool _firstAppearance = true;

        public AttendReportPage()
        {
            InitializeComponent();
            // Bound here so FooterIsVisible is read from the start; the report handler re-binds to
            // refresh it.
            BindingContext = this;
            entBeginDate.Text = BeginDate.Value.PersianDate();
            entEndDate.Text = EndDate.Value.PersianDate();

            // Clearing the selection right after a tap keeps rows from staying highlighted and
            // lets the same row be tapped again.
            AttendListView.ItemTapped += (sender, e) =>
            {
                if (e.Item == null)
                    return;
                (sender as ListView).SelectedItem = null;
            };

        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var currentNetworkAccess = Connectivity.NetworkAccess;
                if (currentNetworkAccess == NetworkAccess.Internet)
                {
                    await GetAllBranch();
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        async Task GetAllBranch()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiUsers apiUser = new ApiUsers();
                // The branch list is fetched for the logged-in username. Its items are Pub_Branch,
                // which the handlers below cast SelectedItem to.
                List<Pub_Branch> blist = await apiUser.SelectUserBranchListAsync(Settings.Username, Settings.AccessToken);
                pickerBranch.ItemsSource = blist;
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
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }

        async void BtnReport_Clicked(object sender, EventArgs e)
        {
            // The button text is the mode flag. In this mode a press only reveals the filter and
            // relabels the button, with no query.
            if (btnReport.Text == "مشاهده فیلتر")
            {
                btnReport.Text = "مشاهده گزارش";
                gridFilter.IsVisible = true;
                return;
            }

            if (pickerBranch.SelectedItem == null)
            {
                await DisplayAlert("پیام", "لطفا شعبه را انتخاب نمایید", "تایید");
                return;
            }

            // For example, with the begin date cleared and the end date set, bdate is "null" and
            // edate is its yyyyMMdd form; any time part is dropped.
            var bdate = BeginDate != null ? BeginDate.Value.ToString("yyyyMMdd") : "null";
            var edate = EndDate != null ? EndDate.Value.ToString("yyyyMMdd") : "null";
            var custId = Customer != null ? Customer.Customer_ID.ToString() : "0";
            long branchId = (pickerBranch.SelectedItem as Pub_Branch).Branch_ID;

            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

				ApiAdmin apiAdmin = new ApiAdmin();
                List<App_Attendance> alist = await apiAdmin.SelectAllAppAttendanceReportAsync(Settings.Company_ID, branchId.ToString(), custId, bdate, edate, Settings.AccessToken);
                AttendListView.ItemsSource = alist;
                // An empty result shows the footer and also an alert below.
                FooterIsVisible = alist.Count == 0 ? true : false;
                BindingContext = null;
                BindingContext = this;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (alist.Count == 0)
                {
                    await DisplayAlert("پیام", "موردی یافت نشد", "تایید");
                }
                else
                {
                    // The filter is hidden only after a non-empty report, so after an empty result
                    // the user can adjust the filter immediately.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        btnReport.Text = "مشاهده فیلتر";
                        gridFilter.IsVisible = false;
                    });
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
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
            

        }

        /// <summary>
        /// Clearing leaves the bound open; it is sent as "null" on the next report.
        /// </summary>
        private void btnClearBeginDate_Clicked(object sender, EventArgs e)
        {
            BeginDate = null;
            entBeginDate.Text = "";
        }

        private void btnClearEndDate_Clicked(object sender, EventArgs e)
        {
            EndDate = null;
            entEndDate.Text = "";
        }

        /// <summary>
        /// Resets the filter to all people, which is sent as "0".
        /// </summary>
        private void btnClearPersonel_Clicked(object sender, EventArgs e)
        {
            Customer = null;
            entPersonel.Text = "";
        }

        private async void TapPersonel_Tapped(object sender, EventArgs e)
        {
            if (pickerBranch.SelectedItem == null)
            {
                await DisplayAlert("پیام", "لطفا شعبه را انتخاب نمایید", "تایید");
                return;
            }

            long branchId = (pickerBranch.SelectedItem as Pub_Branch).Branch_ID;

            // The current Customer is passed in as the prior choice. Whatever Show returns
            // replaces it, but the entry text changes only when a person comes back.
            SelectCustomerPage selectCutomer = new SelectCustomerPage(branchId, Navigation, Customer);
            Customer = await selectCutomer.Show();
            if (Customer != null)
            {
                entPersonel.Text = Customer.Customer_FName + " " + Customer.Customer_LName;
            }


        }

        private async void TapDatePicker_Tapped(object sender, EventArgs e)
        {
            Entry entryDate = null;
            // The tapped container decides which entry and which bound are edited; taps from any
            // other sender are ignored.
            if (sender == stackBDate)
            {
                entryDate = entBeginDate;
            }
            if(sender == stackEDate)
            {
                entryDate = entEndDate;
            }
            if (entryDate==null)
            {
                return;
            }
      

            // A filled entry gives the picker its starting date. An empty one, after a clear,
            // opens the picker with its default.
            if (entryDate.Text != "" && entryDate.Text != null)
            {
                string date = entryDate.Text;
                DateTime bdate = GlobalFunctions.ConvertPersianDate(date);
                MyDatePicker myDatePicker = new MyDatePicker(bdate);
                DateTime result = await myDatePicker.Show();
                if (sender == stackBDate)
                {
                    // Any time part of the result is irrelevant, because only yyyyMMdd is sent.
                    BeginDate = result;
                }
                else
                {
                    EndDate = result;
                }

                entryDate.Text = result.PersianDate();
            }
            else
            {
                MyDatePicker myDatePicker = new MyDatePicker();
                DateTime result = await myDatePicker.Show();
                if (sender == stackBDate)
                {
                    BeginDate = result;
                }
                else
                {
                    EndDate = result;
                }
                entryDate.Text = result.PersianDate();
            }
        }
    }
}
