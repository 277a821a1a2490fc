/*
 * Lets the user pick recipients by drilling down from department to term to class status to a
 * class, then choosing students in SelectStudentPage. Show() pushes this page on the navigation
 * given to the constructor and returns a task that completes with the chosen recipients, or with
 * null when the user goes back. Each picker sets the next one's SelectedIndex to 0, and that
 * selection fires the next handler, so loading departments cascades down to the class list. The
 * data loads only on the first appearance, so returning from SelectStudentPage keeps the current
 * picker selections.
 */
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeacherClassesPage : ContentPage
    {
        /// <summary>
        /// Keeps the department data from reloading, and the pickers from resetting, each time the
        /// page reappears after SelectStudentPage is popped.
        /// </summary>
        private bool _firstAppearance = true;
        /// <summary>
        /// The navigation used to push and pop this page, which can differ from this page's own
        /// Navigation used to push SelectStudentPage.
        /// </summary>
        INavigation navi;

        /// <summary>
        /// Created by Show(). It stays null if the page is pushed any other way, hence the
        /// null-conditional calls on it.
        /// </summary>
        TaskCompletionSource<List<Recipient>> _tcs = null;

        public bool FooterIsVisible { get; private set; }

        private List<Recipient> RecipientList { get; set; } = new List<Recipient>();
        /// <summary>
        /// The caller's recipient list, passed unchanged to each SelectStudentPage so it can start
        /// from the earlier selection.
        /// </summary>
        List<Recipient> FirstRecipientList { get; set; } = new List<Recipient>();

        public TeacherClassesPage(List<Recipient> recipients, INavigation navpage)
        {
            InitializeComponent();
            navi = navpage;
            FirstRecipientList = recipients;
            // Three fixed status entries. Each entry's ID (0, 1 or 2) is sent as the status filter
            // when classes are fetched.
            List<StaticPickerModel> lst = new List<StaticPickerModel>()
            {
                new StaticPickerModel() { ID=0, Name="درحال برگزاری"},
                new StaticPickerModel() { ID=1, Name="منتظر برگزاری"},
                new StaticPickerModel() { ID=2, Name="خاتمه یافته"}

            };

            pickerStatus.ItemsSource = lst;



        }



        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The flag is cleared before the network check, so an offline first appearance does
            // not retry on later appearances.
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    await GetClasses();
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }

            }
        }

        /// <summary>
        /// Loads departments and selects the first one, and that selection fires
        /// PickerDepartment_SelectedIndexChanged to carry on the cascade. If the list is empty, the
        /// cascade stops and only the footer is shown.
        /// </summary>
        private async Task GetClasses()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiTeacher apiTeacher = new ApiTeacher();

                var depatments = await apiTeacher.SelectAllDepartmentAsync(Settings.Customer_ID, 0,Settings.Branch_ID,Settings.AccessToken);
                pickerDepartment.ItemsSource = depatments;

                if(depatments.Count>0)
                    pickerDepartment.SelectedIndex = 0;
                else
                {
                    FooterIsVisible = true;
                    // FooterIsVisible raises no change notification, so the binding context is
                    // cleared and set again to make the XAML read it anew.
                    BindingContext = null;
                    BindingContext = this;
                }
                    
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // Any error message containing "401" is treated as an expired session and opens
                // Login. Other errors show a generic toast without the exception text.
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                }
            }

        }

        /// <summary>
        /// Completes Show()'s task with null so the caller stops waiting. TrySetResult does nothing
        /// if the task was already completed by a class selection.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            _tcs?.TrySetResult(null);
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// The caller awaits the result. The task completes with a list only after a class is
        /// tapped and SelectStudentPage returns a non-null result.
        /// </summary>
        public async Task<List<Recipient>> Show()
        {
            _tcs = new TaskCompletionSource<List<Recipient>>();
            await navi.PushAsync(this);
            // Completes only when _tcs is set, either in the tap handler or on the back button.
            return await _tcs.Task;
        }

        /// <summary>
        /// The class ID is read from the text of the lblClassID label inside the tapped frame. A
        /// null result from SelectStudentPage leaves this page open so another class can be picked.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Label lblclsID = (Label)((sender as Frame).FindByName("lblClassID"));
            var clsID = lblclsID.Text;

            SelectStudentPage selectRecipit = new SelectStudentPage(FirstRecipientList,Navigation, clsID);
            var result = await selectRecipit.Show();
            if (result != null)
            {
                RecipientList = result;
                // The page is popped from navi before the result is set, so the caller resumes
                // with this page already off the stack.
                await navi.PopAsync();
                _tcs?.SetResult(RecipientList);
            }
        }

        /// <summary>
        /// Fetches the terms of the chosen department. Selecting the first term starts
        /// PickerTerm_SelectedIndexChanged. With no terms, the footer is shown and the class list
        /// is replaced by an empty list, so classes from the previous department disappear.
        /// </summary>
        private async void PickerDepartment_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pickerDepartment.SelectedItem != null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    ApiTeacher apiTeacher = new ApiTeacher();
                    var depId = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                    var terms = await apiTeacher.SelectAllTermAsync(Settings.Customer_ID, 0, Settings.Branch_ID, depId,Settings.AccessToken);
                    pickerTerm.ItemsSource = terms;

                    if (terms.Count > 0)
                    {
                        // The loading page is hidden before the term selection starts the next
                        // handler, which shows it again for its own request.
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        pickerTerm.SelectedIndex = 0;
                    }
                    else
                    {
                        FooterIsVisible = true;
                        BindingContext = null;
                        BindingContext = this;
                        List<Classes> yourClasses = new List<Classes>();
                        yourClasses.Clear();
                        ClassesListView.ItemsSource = yourClasses;
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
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
                        DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                    }
                }
            }
        }

        /// <summary>
        /// Gives the status picker a default of the first entry, then loads classes directly. That
        /// way a term change always refreshes the list, even when the status selection stays the
        /// same.
        /// </summary>
        private void PickerTerm_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pickerStatus.SelectedItem == null)
            {
                pickerStatus.SelectedIndex = 0;
            }
            pickerStatus_SelectedIndexChanged(sender, e);
        }


        /// <summary>
        /// Runs only when all three pickers have a selection. The department, term and status IDs,
        /// with the stored company, customer and branch, filter the classes shown. The footer is
        /// shown when no class matches.
        /// </summary>
        private async void pickerStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pickerDepartment.SelectedItem != null  && pickerTerm.SelectedItem != null && pickerStatus.SelectedItem != null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    ApiTeacher apiTeacher = new ApiTeacher();
                    var depId = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                    var termId = (pickerTerm.SelectedItem as Edu_Term).Term_ID.ToString();
                    var status = (pickerStatus.SelectedItem as StaticPickerModel).ID.ToString();

                    var yourClasses = await apiTeacher.SelectAllClassesAsync(Settings.Company_ID, Settings.Customer_ID, depId, termId, Settings.Branch_ID, status,Settings.AccessToken);
                    ClassesListView.ItemsSource = yourClasses;

                    FooterIsVisible = yourClasses.Count == 0;
                    BindingContext = null;
                    BindingContext = this;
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
                        DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                    }
                }
            }
        }

    }

}
