/*
 * Shows the details of one waiting-list entry, identified by the id passed to the constructor. On
 * first appearance with internet, GetWaitinglist fetches the entry into regModel. OnAppearing then
 * copies its fields into the labels and reveals tblInfo. Without internet only a toast is shown
 * and the table stays hidden.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitInfoPage : ContentPage
    {

        /// <summary>
        /// Set only by the parameterised constructor; the parameterless one leaves it null.
        /// </summary>
        string waitID;

        /// <summary>
        /// Filled by GetWaitinglist and read by OnAppearing after that call has been awaited; it
        /// stays null if the fetch threw.
        /// </summary>
        WaitingList regModel;

        private bool _firstAppearance = true;

        public WaitInfoPage()
        {
            InitializeComponent();
        }

        public WaitInfoPage(string waitID) : this()
        {
            this.waitID = waitID;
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

                 // Errors are caught inside GetWaitinglist, so control comes back here with
                 // regModel still null when nothing was loaded.
                 await GetWaitinglist(waitID);
                 
                if (regModel != null)
                {
                    lblCourseName.Text = regModel.Course_Name;
                    lblCourseLName.Text = regModel.Course_LName;
                    lblRegDate.Text = regModel.WaitingList_RegDate.PersianDate();
                    lblTermName.Text = regModel.Term_Name;
                    lblDepartment_Name.Text = regModel.Department_Name;
                    lblClassType_Name.Text = regModel.ClassType_Name;
                    lblSessionCount.Text = regModel.WaitingList_SessionCount.ToString();
                    // Each flag shows the first text only when it equals true; any other value
                    // shows the second text.
                    lblOk.Text = regModel.WaitingList_Ok == true ? "تایید شده" : "تایید نشده";
                    lblCanceled.Text = regModel.WaitingList_Canceled == true ? "بله" : "خیر";
                    lblRegistered.Text = regModel.WaitingList_Registered == true ? "ثبت نام شده" : "منتظر";
                    // N0 formats with group separators and no decimals, e.g. 2500000 becomes
                    // 2,500,000 under an English culture.
                    lblSalary.Text = regModel.WaitingList_Salary.ToString("N0");
                    lblDescription.Text = regModel.WaitingList_Description;

                }

                // The table is made visible even when regModel is null, in which case the labels
                // keep their default content.
                tblInfo.IsVisible = true;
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
