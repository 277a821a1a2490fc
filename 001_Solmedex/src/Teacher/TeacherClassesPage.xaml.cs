/*
 * Lets a teacher browse classes through three chained pickers: department, term and class status.
 * On first appearance, and only when online, departments are fetched. Selecting the first
 * department raises that picker's change event, which fetches the department's terms. Choosing the
 * first term then triggers the class query for the chosen status. Classes are fetched only when
 * all three pickers have a selection, and tapping a class opens ClassInfoPage. Each API step shows
 * the shared loading page; on failure it either goes to Login or shows a short error toast.
 */
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using Solmedex.Views;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    public partial class TeacherClassesPage : ContentPage
    {
        /// <summary>
        /// Limits the start of the picker chain to the page's first appearance.
        /// </summary>
        private bool _firstAppearance = true;
        /// <summary>
        /// True when there is nothing to list. It is refreshed through the null-then-this
        /// BindingContext reset, because no change notification is raised.
        /// </summary>
        public bool FooterIsVisible { get; private set; }

        public TeacherClassesPage()
        {
            InitializeComponent();
            // Fixed status options with IDs 0, 1 and 2. The selected ID is later sent to the class
            // query as a string, so ID 1 becomes "1".
            List<StaticPickerModel> spm = new List<StaticPickerModel>();
            spm.Add(new StaticPickerModel
            {
                ID = 0,
                Name = "درحال برگزاری"
            });
            spm.Add(new StaticPickerModel
            {
                ID = 1,
                Name = "منتظر برگزاری"
            });
            spm.Add(new StaticPickerModel
            {
                ID = 2,
                Name = "خاتمه یافته"
            });

            pickerStatus.ItemsSource = spm;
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
                    await GetClasses();
                }
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        private async System.Threading.Tasks.Task GetClasses()
        {
            try
            {
                // Only GetClasses initializes the loading page. The picker handlers call only Show
                // and Hide, so they depend on this call having run first.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher apiTeacher = new ApiTeacher();
                var depatments = await apiTeacher.SelectAllDepartmentAsync(Settings.Customer_ID, 0, Settings.Branch_ID, Settings.AccessToken);
                pickerDepartment.ItemsSource = depatments;

                // Setting index 0 raises SelectedIndexChanged, which starts the term load. With no
                // departments, the footer is shown instead and the chain stops there.
                if (depatments.Count > 0)
                {
                    pickerDepartment.SelectedIndex = 0;
                }
                else
                {
                    FooterIsVisible = true;
                    BindingContext = null;
                    BindingContext = this;
                }
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

            }
            catch (Exception e)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                if (e.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                }
            }
        }
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tapped Frame holds a label named "lblClassID" whose BindingContext is the row's
            // Classes item. Its Class_ID, as a string, and its IsOpen flag are passed to
            // ClassInfoPage.
            var lblclsID = (Label)((Frame)sender).FindByName("lblClassID");

            var IsOpen = (lblclsID.BindingContext as Classes).IsOpen;

            string clsID = (lblclsID.BindingContext as Classes).Class_ID.ToString();

            await Navigation.PushAsync(new ClassInfoPage(clsID, IsOpen));
        }

        private async void PickerDepartment_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs on each change of the department selection; a cleared selection does nothing.
            if (pickerDepartment.SelectedItem != null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    ApiTeacher apiTeacher = new ApiTeacher();

                    var depId = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                    
                    var terms = await apiTeacher.SelectAllTermAsync(Settings.Customer_ID,0, Settings.Branch_ID, depId, Settings.AccessToken);
                    pickerTerm.ItemsSource = terms;

                    if (terms.Count > 0)
                    {
                        // The loading page is hidden before the first term is selected, because
                        // that selection leads into pickerStatus_SelectedIndexChanged, which shows
                        // the loading page again for the class query.
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        pickerTerm.SelectedIndex = 0;
                    }
                    else
                    {
                        // With no terms, the footer is shown and the class list is emptied, so
                        // classes from the previously chosen department do not remain on screen.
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

        private void PickerTerm_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The first time a term is chosen, the status defaults to its first entry; the class
            // query is then run directly.
            if (pickerStatus.SelectedItem == null)
            {
                pickerStatus.SelectedIndex = 0;
            }
            pickerStatus_SelectedIndexChanged(sender, e);
        }

        private async void pickerStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            // All three selections are required, otherwise nothing is fetched. For example,
            // department 5, term 12 and status 0 are sent as "5", "12" and "0", together with the
            // stored company, customer and branch IDs and the token.
            if (pickerDepartment.SelectedItem != null && pickerTerm.SelectedItem != null && pickerStatus.SelectedItem != null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                    ApiTeacher apiTeacher = new ApiTeacher();

                    var depId = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                    var termId = (pickerTerm.SelectedItem as Edu_Term).Term_ID.ToString();
                    var status = (pickerStatus.SelectedItem as StaticPickerModel).ID.ToString();

                    var yourClasses = await apiTeacher.SelectAllClassesAsync(Settings.Company_ID, Settings.Customer_ID, depId, termId, Settings.Branch_ID, status, Settings.AccessToken);
                    ClassesListView.ItemsSource = yourClasses;

                    FooterIsVisible = yourClasses.Count == 0;
                    BindingContext = null;
                    BindingContext = this;

                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // Same error handling as GetClasses: a "401" message leads to Login, and
                    // anything else shows a short error toast.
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
