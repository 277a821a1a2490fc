/*
 * Modal page where a user picks recipients from the teachers of their own registrations; the
 * choice reaches the caller through a Task. The caller passes the current recipients and a
 * navigation object, then awaits Show, which pushes this page modally. The Task completes with the
 * checked teachers on OK, or with the original list on cancel or hardware back. On the first
 * appearance with internet, GetRegistrations loads registrations for the stored customer and
 * branch.
 */
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace Solmedex.Messaging
{
    public partial class SelectTeacherPage : ContentPage
    {
        /// <summary>
        /// Rebuilt from the server on load; OK returns its checked entries.
        /// </summary>
        private List<Recipient> RecipientList { get; set; } = new List<Recipient>();
        /// <summary>
        /// The caller's list, returned unchanged on cancel or back.
        /// </summary>
        private List<Recipient> FirstRecipientList { get; set; }

        public bool FooterIsVisible { get; private set; }
        private bool _firstAppearance = true;
        /// <summary>
        /// Navigation object supplied by the caller; this page pushes and pops itself modally
        /// through it.
        /// </summary>
        INavigation navi;
        /// <summary>
        /// Created by Show; while it is null, the ?. calls do nothing.
        /// </summary>
        private TaskCompletionSource<List<Recipient>> _tcs = null;

        /// <summary>
        /// Last select-all state; the first press checks every row.
        /// </summary>
        bool checkAll = false;


        public SelectTeacherPage(List<Recipient> recipients, INavigation navpage)
        {
            InitializeComponent();

            navi = navpage;
            FirstRecipientList = recipients;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Loads the registrations only once per page instance.
            if (_firstAppearance)
            {
                _firstAppearance = false;

                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                   await GetRegistrations();
                }
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }





            }
        }




        async System.Threading.Tasks.Task GetRegistrations()
        {
            try
            {
                FooterIsVisible = false;
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiStudent apiStudent = new ApiStudent();

                // The registrations are looked up by the customer and branch IDs stored in
                // Settings.
                List<Registration> registrations =
                    await apiStudent.SelectAllRegistrationAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);

                RecipientList = new List<Recipient>();


                if (registrations.Count > 0)
                {
                    foreach (var item in registrations)
                    {
                        // Registrations without a teacher user ID are skipped. The same teacher
                        // can appear once per registration, because entries are not merged.
                        if (item.Teacher_UserID.HasValue)
                        {
                            RecipientList.Add(new Recipient
                            {
                                Checked = false,
                                Course_Name = item.Course_Name,
                                Full_Name = item.TeacherFullName,
                                User_ID = item.Teacher_UserID

                            });
                        }

                    }
                }
                else
                {
                    // Shows the footer only when no registrations came back.
                    FooterIsVisible = true;
                }

                ClassesListView.ItemsSource = RecipientList;

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // A 401 error pushes the Login page on the page's own navigation stack.
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }

                else
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
            }



        }

        void Handle_Clicked_2(object sender, System.EventArgs e)
        {

            // The row's Recipient is flipped, then written back at the index of the first entry
            // with the same User_ID.
            Recipient recipient = (Recipient)(sender as Button).CommandParameter;
            recipient.Checked = !recipient.Checked;
            Recipient tmp = RecipientList.FirstOrDefault<Recipient>(x => x.User_ID == recipient.User_ID);
            if (tmp != null)
            {
                int index = RecipientList.IndexOf(tmp);
                RecipientList[index] = recipient;
            }
        }
        private async void BtnOK_Clicked(object sender, EventArgs e)
        {
            // Pops the modal first, then completes the caller's Task with the checked rows.
            await navi.PopModalAsync();
            List<Recipient> Selecteds = new List<Recipient>();
            foreach (var item in RecipientList)
            {
                if (item.Checked)
                {
                    Selecteds.Add(item);
                }
            }
            _tcs?.TrySetResult(Selecteds);

        }
        protected override bool OnBackButtonPressed()
        {
            // The hardware back button gives the original list, like cancel; TrySetResult does
            // nothing if a result is already set.
            _tcs?.TrySetResult(FirstRecipientList);
            return base.OnBackButtonPressed();
        }

        public async System.Threading.Tasks.Task<List<Recipient>> Show()
        {
            // A new completion source is made for each Show call, and the await ends when OK,
            // cancel or back sets it.
            _tcs = new TaskCompletionSource<List<Recipient>>();
            await navi.PushModalAsync(this);
            return await _tcs.Task;
        }

        private async void Handle_Clicked_1(object sender, EventArgs e)
        {
            await navi.PopModalAsync();

            // Cancel discards the checks and returns the caller's list.
            _tcs?.TrySetResult(FirstRecipientList);
        }

        private void btnSelectAll_Clicked(object sender, EventArgs e)
        {
            if (RecipientList.Count > 0)
            {
                checkAll = !checkAll;
                // Sets every row to the toggled state. For example, one press checks all rows and
                // the next unchecks all.
                RecipientList.ToList().ForEach(c => c.Checked = checkAll);
            }
        }
    }
}
