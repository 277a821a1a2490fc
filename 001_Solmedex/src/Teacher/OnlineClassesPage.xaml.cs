/*
 * Lists a teacher's online classes through three cascading loads: departments, then the terms of
 * the selected department, then the classes for that department and term. Selecting index 0 in a
 * picker fires its SelectedIndexChanged handler, which drives the next load, so one call to
 * GetClasses on first appearance can fill the whole chain. FooterIsVisible marks an empty result,
 * and because it raises no change notification, the code resets BindingContext to null and back to
 * the page so that bindings read it again. Tapping a class opens its rooms page.
 */
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnlineClassesPage : ContentPage
    {
        /// <summary>
        /// Limits loading to the first appearance, so returning from a class page keeps the current
        /// selections.
        /// </summary>
        bool _firstAppearance = true;
        /// <summary>
        /// True when a step in the chain yields nothing to show; set only by this page.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        public OnlineClassesPage()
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
                    await GetClasses();
                }
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }

        }
        /// <summary>
        /// Initializes the shared loading indicator that the picker handlers later only show and
        /// hide, so this must run before them.
        /// </summary>
        async Task GetClasses()
        {
            try
            {

                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiTeacher apiTeacher = new ApiTeacher();
                // The arguments are the current user, a constant 1, the branch and the token; the
                // term request below passes the same constant.
                List<Pub_Department> depatments = await apiTeacher.SelectAllDepartmentAsync(Settings.Customer_ID, 1, Settings.Branch_ID, Settings.AccessToken);
                pickerDepartment.ItemsSource = depatments;
                if (depatments.Count > 0)
                {
                    // Assigning the index raises PickerDepartment_SelectedIndexChanged, which
                    // continues the chain with the terms.
                    pickerDepartment.SelectedIndex = 0;
                }
                else
                {
                    FooterIsVisible = true;
                    // Clearing and resetting BindingContext makes bindings re-read
                    // FooterIsVisible.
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
        /// The tapped Frame comes from the list's item template, and its label named lblClassID
        /// carries the class id as text for the rooms page.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Label lblclsID = (Label)(sender as Frame).FindByName("lblClassID");
            string clsID = lblclsID.Text;
            await Navigation.PushAsync(new ClassRoomsPage(clsID));
        }

        /// <summary>
        /// A null selection, as when the ItemsSource is replaced, is ignored.
        /// </summary>
        async void PickerDepartment_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pickerDepartment.SelectedItem != null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    ApiTeacher apiTeacher = new ApiTeacher();
                    string depId = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                    List<Edu_Term> terms = await apiTeacher.SelectAllTermAsync(Settings.Customer_ID, 1, Settings.Branch_ID, depId, Settings.AccessToken);
                    pickerTerm.ItemsSource = terms;
                    if (terms.Count > 0)
                    {
                        // The indicator is hidden before the term index is set, because that
                        // assignment fires PickerTerm_SelectedIndexChanged, which shows the
                        // indicator again for its own request.
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        pickerTerm.SelectedIndex = 0;
                    }
                    else
                    {
                        FooterIsVisible = true;
                        BindingContext = null;
                        BindingContext = this;
                        // With no terms there can be no classes, so the list is replaced by an
                        // empty one instead of keeping the previous department's classes.
                        List<OnlineClass> yourClasses = new List<OnlineClass>();
                        yourClasses.Clear();
                        ClassesListView.ItemsSource = yourClasses;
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
        }

        /// <summary>
        /// Loads classes only when both pickers have a selection; otherwise it just shows the empty
        /// footer.
        /// </summary>
        async void PickerTerm_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pickerDepartment.SelectedItem != null && pickerTerm.SelectedItem != null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    ApiTeacher apiTeacher = new ApiTeacher();
                    string depId = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                    string termId = (pickerTerm.SelectedItem as Edu_Term).Term_ID.ToString();
                    List<OnlineClass> yourClasses = await apiTeacher.SelectAllOnlineClassAsync(Settings.Customer_ID, depId, termId, Settings.Branch_ID, Settings.AccessToken);
                    ClassesListView.ItemsSource = yourClasses;
                    // The footer appears exactly when the class list is empty; for example, 0
                    // classes gives true and 3 gives false.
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
                        DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                    }
                }
            }
            else
            {
                FooterIsVisible = true;
                BindingContext = null;
                BindingContext = this;
            }
        }
    }
}
