/*
 * Lists the detail rows of one teacher time record and lets the user add, edit or delete them. The
 * page expects its BindingContext to be an Edu_TeacherTime set before it appears, because every
 * load and the add and edit dialogs read its TeacherTime_ID. The list loads once on first
 * appearance. After that it reloads only when a dialog reports a change or a delete returns "1".
 */
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Settings = Solmedex.Helpers.Settings;

namespace Solmedex.Teacher
{
    public partial class TeacherTimeDtlPage : ContentPage
    {
        private bool _firstAppearance = true;
        /// <summary>
        /// True only when the last load returned no rows.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        public List<Edu_TeacherTimeDtl> DetailList { get; set; }

        private long TimeID = 0;
        public TeacherTimeDtlPage()
        {
            InitializeComponent();

            // Clears the selection after each tap, so rows do not stay highlighted and the same
            // row can be tapped again.
            DetailListView.ItemTapped += (object sender, ItemTappedEventArgs e) =>
            {
                if (e.Item == null) return;
                if (sender is ListView listView) listView.SelectedItem = null;
            };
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
                    await GetDetailList();
                }
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }
        /// <summary>
        /// Checks connectivity itself because add, edit and delete call it directly, not only
        /// OnAppearing. A null BindingContext or any API failure ends in the catch.
        /// </summary>
        private async Task GetDetailList()
        {
            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                try
                {
                    ApiTeacher apiTeacher = new ApiTeacher();
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    DetailList = await apiTeacher.SelectAllTeacherTimeDtlAsync((this.BindingContext as Edu_TeacherTime).TeacherTime_ID.ToString(), Settings.AccessToken);
                    // Set after the fetch, so a null list would throw here and reach the catch.
                    FooterIsVisible = this.DetailList.Count == 0;
                    DetailListView.ItemsSource = DetailList;

                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // An authorization failure is recognised only by "401" in the exception text,
                    // and it sends the user to the login page.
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
            else
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }
        }

        protected async void btnAdd_clicked(object sender, EventArgs e)
        {
            NewTimeDetailPage manageNewTime = new NewTimeDetailPage();
            // A null row tells the dialog to create a new detail under this record. A true result
            // means something was saved, so the list is reloaded.
            bool result = await manageNewTime.Show(null, (this.BindingContext as Edu_TeacherTime).TeacherTime_ID);
            if (result)
            {
                await GetDetailList();
            }
        }

        private async void btnEdit_Clicked(object sender, EventArgs e)
        {
            NewTimeDetailPage manageNewTime = new NewTimeDetailPage();
            // The pressed button's BindingContext is the row it belongs to in the list template,
            // and that row is passed to the dialog for editing.
            bool result = await manageNewTime.Show((sender as Button).BindingContext as Edu_TeacherTimeDtl, (this.BindingContext as Edu_TeacherTime).TeacherTime_ID);
            if (result)
            {
                await GetDetailList();
            }
        }

        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            var result = await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر");

            // Declining the confirmation leaves everything unchanged.
            if (!result) return;

            try
            {

                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());

                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher apiTeacher = new ApiTeacher();
                // The CommandParameter must parse as a long. A non-numeric value throws
                // FormatException, which is reported in the catch.
                long id = long.Parse((sender as Button).CommandParameter.ToString());
                string res = await apiTeacher.DeleteTeacherTimeDtlAsync(id.ToString(), Settings.AccessToken);

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // The service returns "1" on success, and any other text is shown to the user as
                // is. The overlay is hidden first because GetDetailList shows its own.
                if (res == "1")
                {
                    await GetDetailList();
                }
                else
                {
                    await DisplayAlert("پیام", res, "تایید");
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
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }
    }
}
