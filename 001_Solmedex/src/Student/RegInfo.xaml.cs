/*
 * Shows the details of one student registration as a read-only page. On the first appearance only,
 * and only when the device reports internet access, OnAppearing awaits GetRegistration. That
 * method fetches the record with the stored access token behind a loading overlay and keeps it in
 * regModel, and OnAppearing then fills the labels from that record. If the exception message
 * contains 401, the login page is pushed; any other failure shows a long message. The session
 * button opens the class sessions using the class number already written into its label.
 */
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Solmedex.Student
{
    public partial class RegInfo : ContentPage
    {
        /// <summary>
        /// Guards the load so that coming back to this page, for example after the login or
        /// sessions page is popped, does not fetch and redraw again.
        /// </summary>
        private bool _firstAppearance = true;

        RegistrationStudent regModel;

        /// <summary>
        /// Registration id kept as text and passed unchanged to the API call.
        /// </summary>
        string RegID = "0";
        public RegInfo(string regID)
        {
            InitializeComponent();
            RegID = regID;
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

                    // Awaited so that regModel is set, or left as it was, before the labels read
                    // it.
                    await GetRegistration(RegID);

                    // regModel stays null when the call failed or returned nothing; the labels
                    // then keep their designer text, yet the table below is still made visible.
                    if (regModel != null)
                    {
                        lblCourseName.Text = regModel.Course_Name;
                        lblClassTitle.Text = regModel.Course_Name;
                        lblRegDate.Text = regModel.Registration_RegDate.PersianDate();
                        lblTermName.Text = regModel.Term_Name;
                        lblClassID.Text = regModel.Registration_Class_Ref.ToString();
                        lblDepartment_Name.Text = regModel.Department_Name;
                        lblClass_Property.Text = regModel.Class_Property;
                        lblClassType_Name.Text = regModel.ClassType_Name;
                        // Each optional date becomes an empty label instead of a formatted value.
                        lblClass_BeginDate.Text = regModel.Class_BeginDate.HasValue ? regModel.Class_BeginDate.Value.PersianDate() : "";
                        lblClass_MidTermDate.Text = regModel.Class_MidTermDate.HasValue ? regModel.Class_MidTermDate.Value.PersianDate() : "";
                        lblClass_ExamDate.Text = regModel.Class_ExamDate.HasValue ? regModel.Class_ExamDate.Value.PersianDate() : "";
                        lblClass_EndDate.Text = regModel.Class_EndDate.HasValue ? regModel.Class_EndDate.Value.PersianDate() : "";
                        lblTeacher_Name.Text = regModel.Teacher_FName + " " + regModel.Teacher_LName;
                        lblClass_SessionCount.Text = regModel.Class_SessionCount.ToString();
                        // "0.##" drops trailing zeros and keeps at most two decimals: 18 shows as
                        // 18, 17.5 as 17.5, 17.256 as 17.26.
                        lblRegistration_Score.Text = regModel.Registration_Score.ToString("0.##");
                        lblRegistration_Condition.Text = regModel.Registration_Condition.GetPassStatusText();
                        // A rank of zero or less counts as no rank and is left blank.
                        lblRankInClass.Text = regModel.RankInClass > 0? regModel.RankInClass.ToString() : "";
                        // Each flag picks one of two fixed texts; any value other than true gives
                        // the second text.
                        lblRegistration_Ok.Text = regModel.Registration_Ok == true ? "تایید شده" : "تایید نشده";
                        lblRegistration_Suspended.Text = regModel.Registration_Suspended == true ? "تعلیق شده اید" : "خیر";
                        lblRegistration_IsCompany.Text = regModel.Registration_IsCompany == true ? "سازمانی" : "آزاد";
                        // "N0" writes the amount with group separators and no decimals, following
                        // the current culture, e.g. 1500000 as 1,500,000.
                        lblRegistration_OrgSalary.Text = regModel.Registration_OrgSalary.ToString("N0");
                        lblRegistration_Unit.Text = regModel.Registration_Unit.ToString();
                        lblRegistration_Canceled.Text = regModel.Registration_Canceled == true ? "انصراف دادید" : "خیر";
                        lblRegistration_CancelDate.Text = regModel.Registration_CancelDate.HasValue ? regModel.Registration_CancelDate.Value.PersianDate() : "";
                        lblRegistration_CancelDesc.Text = regModel.Registration_CancelDesc;
                    }
                    tblInfo.IsVisible = true;
                   
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }




        private async Task GetRegistration(string regID)
        {
            try
            {
                // A new loading page is created on each call before it is shown, and it is hidden
                // on both the success path and the error path.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent apiRegistration = new ApiStudent();
                regModel = await apiRegistration.GetRegistrationAsync(regID, Settings.AccessToken);

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // A 401 is recognised only by that text appearing in the exception message, and
                // the login page is pushed on top of this one.
                if (ex.Message.Contains("401"))
                {
                    await this.Navigation.PushAsync(new Login());
                }
                else
                {
                    var messsge = "متاسفانه خطایی رخ داده است";
                    DependencyService.Get<IMessage>().LongTime(messsge);
                }

            }
        }

        private async void btnSession_Clicked(object sender, EventArgs e)
        {
            // The class id is read from the label filled in OnAppearing, so before a successful
            // load it is whatever text the label already held.
            await this.Navigation.PushAsync(new ClassSessionPage(lblClassID.Text));
        }


    }
}
