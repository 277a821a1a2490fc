/*
 * Shows the teacher's defined time ranges and lets the teacher add, edit, delete or open one.
 * GetTimes is the single reload path: it fetches the list through ApiTeacher, stores it in
 * TimesList, binds the list view and rebinds the page, and it is called on first appearance and
 * after every successful change. Add and edit go through NewTimePage.Show, whose result dictionary
 * has a true key when something was saved. After an add, the returned ID is looked up in the
 * reloaded TimesList to open the new entry's detail page.
 */
using Rg.Plugins.Popup.Pages;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    public partial class TeacherTimePage : ContentPage
    {
        public bool FooterIsVisible { get; private set; }
        /// <summary>
        /// Kept as a property, not only as ItemsSource, so btnNewMsg_Clicked can look up the newly
        /// created entry after a reload.
        /// </summary>
        public List<Edu_TeacherTime> TimesList { get; set; }
        bool _firstAppearance = true;
        public TeacherTimePage()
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
                    await GetTimes();
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }
        async Task GetTimes()
        {
            // Connectivity is checked again here because the delete, add and edit handlers also
            // call this method, not only OnAppearing.
            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());

                try
                {
                    ApiTeacher apiTeacher = new ApiTeacher();
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                    TimesList = await apiTeacher.SelectAllTeacherTimeAsync(Settings.Customer_ID, Settings.AccessToken);
                    // The footer, presumably an empty-state notice, is visible only when no times
                    // come back.
                    FooterIsVisible = TimesList.Count == 0;
                    TimeListView.ItemsSource = TimesList;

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
                        DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                    }
                }
                // The rebind runs after the try/catch, so it happens even when the fetch failed.
                // It forces the bindings to re-read FooterIsVisible.
                BindingContext = null;
                BindingContext = this;
            }
            else
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }

        }
        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            // Asks for confirmation first. Anything but the affirmative button returns before any
            // call is made.
            var result = await DisplayAlert("اخطار", "تمام روز ها و ساعات تعریف شده این بازه خذف خواهد شد آیا مطمئن هستید؟", "بله", "خیر");
            if (!result)
                return;

            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher apiTeacher = new ApiTeacher();
                // The entry's ID comes from the button's CommandParameter. It is parsed as a long,
                // so a non-numeric value throws and lands in the catch below.
                var id = long.Parse((sender as Button).CommandParameter.ToString());
                var res = await apiTeacher.DeleteTeacherTimeAsync(id.ToString(), Settings.AccessToken);


                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // The server returns the string "1" for a successful delete, which triggers a
                // reload. Any other reply is shown to the user as the message text.
                if (res == "1")
                {
                    await GetTimes();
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

        private async void ViewTimeDetail_Tapped(object sender, EventArgs e)
        {
            // The detail page is bound directly to the tapped card's Edu_TeacherTime, with no
            // extra fetch.
            TeacherTimeDtlPage dtlPage = new TeacherTimeDtlPage() { BindingContext = (sender as XF.Material.Forms.UI.MaterialCard).BindingContext as Edu_TeacherTime };
            await Navigation.PushAsync(dtlPage);
        }
        private async void btnNewMsg_Clicked(object sender, EventArgs e)
        {
            NewTimePage manageNewTime = new NewTimePage();
            // A null argument opens NewTimePage in create mode. The result maps true to the saved
            // record's ID.
            var result = await manageNewTime.Show(null);
            if (result.ContainsKey(true))
            {
                await GetTimes();
                // The ?. covers a reload that failed before TimesList was set. If the new ID is
                // not found, no detail page opens.
                var time = TimesList?.FirstOrDefault(X => X.TeacherTime_ID == result.Values.First());
                if (time != null)
                {
                    TeacherTimeDtlPage dtlPage = new TeacherTimeDtlPage() { BindingContext = time };
                    await Navigation.PushAsync(dtlPage);
                }
            }
        }
        private async void btnEdit_Clicked(object sender, EventArgs e)
        {
            NewTimePage manageNewTime = new NewTimePage();
            // Passes the button's bound entry so NewTimePage opens in edit mode. Only a saved
            // result triggers a reload.
            var result = await manageNewTime.Show((sender as Button).BindingContext as Edu_TeacherTime);
            if (result.ContainsKey(true))
            {
                await GetTimes();
            }
        }
    }
}
