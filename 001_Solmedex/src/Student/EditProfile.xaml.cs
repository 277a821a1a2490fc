/*
 * Lets the signed-in student view and edit their profile across several tabs. On the first
 * appearance, and only if there is internet access, GetProfileInfo fills the lookup pickers,
 * copies the customer record into the entries and into properties for fields that have no editor,
 * and binds the phone, attachment and education-history lists. Phones, history and attachments are
 * edited in popups; when a popup reports a change, only that list is reloaded through GetPhones,
 * GetHistory or GetAttachments. btnSave_clicked builds a Pub_Customer from the entries, pickers,
 * held date values and hidden-field properties, and sends it in one update. Any exception whose
 * message contains "401" opens the Login page, and downloads report progress on a row label and
 * send a DownloadFinished message that the constructor's subscription turns into an alert.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Solmedex.CustomRenders; using Solmedex.Services;
using Rg.Plugins.Popup.Extensions;
using System.Threading.Tasks;
using Solmedex.Views;
using Solmedex.Helpers;
using Xamarin.Essentials;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Plugin.DownloadManager.Abstractions;

namespace Solmedex.Student
{
    public partial class EditProfile : TabbedPage
    {
        /// <summary>
        /// Fixed lookup lists built by InitStaticPickers. GetProfileInfo searches them by ID to
        /// preselect the customer's values, so they must exist before it runs, which the
        /// constructor ensures by building them first.
        /// </summary>
        List<StaticPickerModel> MarriageTypeList;
        List<StaticPickerModel> SexList;
        List<StaticPickerModel> EducationStatusList;
        /// <summary>
        /// Attachments most recently loaded from the server. It is replaced on every reload and
        /// handed to PhotoUploader, so the upload popup always receives the latest list.
        /// </summary>
        List<CustomerAttachment> attachList;
        /// <summary>
        /// Lets OnAppearing load the profile only once, so returning from pushed pages or popups
        /// does not reload the form and wipe unsaved edits.
        /// </summary>
        bool _firstAppearance = true;
        /// <summary>
        /// Birthday and MariageDate hold the real DateTime values behind the Persian-formatted text
        /// in entBirthday and entMarDate. Save sends these fields rather than parsing the entries,
        /// and null means no date, which is what the clear buttons set.
        /// </summary>
        DateTime? Birthday = null;
        DateTime? MariageDate = null;
        public EditProfile()
        {
            // InitStaticPickers assigns ItemsSource on pickers created here, so it must run after
            // InitializeComponent.
            InitializeComponent();
            InitStaticPickers();
            // Android-specific setting that moves the tab bar to the bottom of the screen; other
            // platforms ignore it.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetToolbarPlacement(On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
            // Pairs with the MessagingCenter.Send in the download status handler. That handler may
            // run off the UI thread, so the alert is marshalled to the main thread before it is
            // shown.
            MessagingCenter.Subscribe<EditProfile>(this, "DownloadFinished", (sender) => {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("پیام", "دانلود انجام شد", "تایید");
                });
            });
            #region Clean itemTap colors for listViews
            // Each of the three ItemTapped handlers clears the selection so a tapped row does not
            // stay highlighted. Clearing SelectedItem can raise another tap with a null item,
            // which the first check ignores.
            HistoryListView.ItemTapped += (sender, e) => {
                if (e.Item == null) return;
                if (sender is ListView listView) listView.SelectedItem = null;
            };
            PhonesListView.ItemTapped += (sender, e) => {
                if (e.Item == null) return;
                if (sender is ListView listView) listView.SelectedItem = null;
            };
            AttachmentListView.ItemTapped += (sender, e) => {
                if (e.Item == null) return;
                if (sender is ListView listView) listView.SelectedItem = null;
            };
            #endregion
        }
        /// <summary>
        /// These properties hold customer fields that have no editor on this page. GetProfileInfo
        /// copies them from the loaded record, and btnSave_clicked copies them back into the new
        /// Pub_Customer, so the full update sends their existing values instead of leaving them at
        /// their defaults.
        /// </summary>
        public string Customer_Picture { get; set; }
        public string Customer_Barcode { get; set; }
        public string Customer_Bank { get; set; }
        public string Customer_AccountNo { get; set; }
        public string Customer_CardNo { get; set; }
        public string Customer_Sheba { get; set; }
        public byte Customer_CompanyType { get; set; }
        public string Customer_Password { get; set; }
        public bool Customer_IsCompany { get; set; }
        public bool Customer_IsTeacher { get; set; }
        public bool Customer_Active { get; set; }
        public Guid Customer_UserID { get; set; }
        /// <summary>
        /// Keeps the navigation title in step with the selected tab, since a TabbedPage does not
        /// show the child page's title itself.
        /// </summary>
        private void TabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {
            Title = CurrentPage.Title;
        }

        /// <summary>
        /// Shows a success or failure alert depending on whether the downloaded file was saved, as
        /// reported by DownloadEventArgs.FileSaved.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            if (e.FileSaved)
            {
                DisplayAlert("پیام", "فایل با موفقیت ذخیره شد", "تایید");
            }
            else
            {
                DisplayAlert("پیام", "خطایی در ذخیره سازی فایل رخ داد", "تایید");
            }
        }
        /// <summary>
        /// The flag is cleared before the connectivity check, so a first visit made while offline
        /// only shows a toast and is not retried on later appearances. The profile load is awaited
        /// before base.OnAppearing runs.
        /// </summary>
        protected override async void OnAppearing()
        {
            if (_firstAppearance == true)
            {
                _firstAppearance = false;
                // check for internet connection
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    await GetProfileInfo();
                }
                else
                {
                    string msg = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(msg);
                }
                
            }
            base.OnAppearing();
        }
        /// <summary>
        /// Reloads only the phone list after a phone is added, edited or deleted. It initialises
        /// and shows the loading overlay, fetches the list, binds it, and hides the overlay on both
        /// the success path and the error path.
        /// </summary>
        private async Task GetPhones()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiCustomer apiCustomer = new ApiCustomer();
                //Select Phones
                List<Solmedex.Model.Views.CustomerPhone> phoneList = await apiCustomer.SelectAllCustomerPhoneAsync(Settings.Customer_ID, Settings.AccessToken);
                PhonesListView. ItemsSource= phoneList;

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                // The overlay is hidden before deciding how to report the error, so neither the
                // Login push nor the toast is left behind a blocking loading page.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // If access token expired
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
        /// <summary>
        /// Same pattern as GetPhones, but reloads the education-history list bound to
        /// HistoryListView.
        /// </summary>
        private async Task GetHistory()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiCustomer apiCustomer = new ApiCustomer();
                //Select Education History
                List<Pub_EducationHistory> historyList = await apiCustomer.SelectAllEducationHistoryAsync(Settings.Customer_ID, Settings.AccessToken);
                HistoryListView.ItemsSource = historyList;

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // If access token expired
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
        /// <summary>
        /// Same pattern as GetPhones, but for attachments. It also stores the result in attachList
        /// so the next PhotoUploader receives it.
        /// </summary>
        private async Task GetAttachments()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiCustomer apiCustomer = new ApiCustomer();
                //Select Attachments
                attachList = await apiCustomer.SelectAllCustomerAttachmentAsync(Settings.Customer_ID, Settings.AccessToken);
                AttachmentListView.ItemsSource = attachList;
                    
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // If access token expired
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
        /// <summary>
        /// Loads everything the form needs in a fixed sequence, and every await runs one after
        /// another. Lookup lists come first because the customer's saved references are matched
        /// against them afterwards. If any call throws, the remaining steps are skipped and the
        /// catch hides the overlay and reports the error, leaving the form partly filled.
        /// </summary>
        private async Task GetProfileInfo()
        {
            try
            {
                // Reused for every FindIndex lookup below. A value of -1 means the saved reference
                // was not found in that list, and the picker is left unselected.
                int index = -1;
                
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent apiStudent = new ApiStudent();
                ApiBase apiBase = new ApiBase();

                //Select Countries
                var countriesList = await apiBase.SelectAllCountryAsync();
                // Binding each lookup list as soon as it arrives lets the customer's values be
                // selected later by object reference from the same lists.
                CountryPicker.ItemsSource = countriesList;

                //Select Diplomas
                var diplomaList = await apiBase.SelectAllDiplomaAsync(Settings.Company_ID);
                DiplomaPicker.ItemsSource = diplomaList;

                //Select Religions
                var religionList = await apiBase.SelectAllReligionAsync(Settings.Company_ID);
                ReligionPicker.ItemsSource = religionList;

                //Select Educations
                var educationList = await apiBase.SelectAllEducationAsync(Settings.Company_ID);
                EducationPicker.ItemsSource = educationList;

                //Select Job
                var jobList = await apiBase.SelectAllJobAsync(Settings.Company_ID);
                JobPicker.ItemsSource = jobList;

                List<Pub_AttachmentType> attachmentTypeList = await apiBase.SelectAllAttachmentTypeAsync(Settings.Company_ID, "student");
                List<Pub_PhoneType> phoneTypeList = await apiBase.SelectAllPhoneTypeAsync(Settings.Company_ID);

                // Start Customer's Basic Fields
                List<Pub_Province> provinceList = await apiBase.SelectAllProvinceAsync();
                ProvincePicker.ItemsSource = provinceList;

                ApiCustomer apiCustomer = new ApiCustomer();
                //Select Customer
                var customer = await apiCustomer.SelectCustomerAsync(Int64.Parse(Settings.Customer_ID), Settings.AccessToken);

                // If the API returns no customer, the entries, pickers and lists all stay empty,
                // but the overlay is still hidden below.
                if (customer != null)
                {
                    #region Split fields in DB

                    entFName.Text = customer.Customer_FName;
                    entLName.Text = customer.Customer_LName;
                    entNCode.Text = customer.Customer_NCode;
                    entShsh.Text = customer.Customer_Shsh;
                    entSerial.Text = customer.Customer_SerialSh;
                    entFatherName.Text = customer.Customer_Father;
                    entBLocation.Text = customer.Customer_BirthLocation;
                    entExportFrom.Text = customer.Customer_ExportFrom;
                    entLFName.Text = customer.Customer_LFName;
                    entLLName.Text = customer.Customer_LLName;
                    entLLName.Text = customer.Customer_LLName;
                    entAddress.Text = customer.Customer_Address;
                    entEmail.Text = customer.Customer_Email;
                    entDescription.Text = customer.Customer_Description;
                    entPostalCode.Text = customer.Customer_PostalCode;

                    // Each date is shown as Persian-calendar text, while its raw value goes into
                    // Birthday or MariageDate. A missing date gives empty text and a null field.
                    entBirthday.Text = customer.Customer_BirthDay.HasValue?GlobalFunctions.PersianDate(customer.Customer_BirthDay.Value):"";
                    Birthday = customer.Customer_BirthDay;

                    entMarDate.Text = customer.Customer_MarriageDate.HasValue ? GlobalFunctions.PersianDate(customer.Customer_MarriageDate.Value) : "";
                    MariageDate = customer.Customer_MarriageDate;

                    entUniversity.Text = customer.Customer_University;
                    entDiplomaYear.Text = customer.Customer_DiplomaYear;
                    entAverage.Text = customer.Customer_Average;

                    entJobPlaceName.Text = customer.Customer_JobPlaceName;
                    entJobPlaceType.Text = customer.Customer_JobPlaceType;
                    entJobUnit.Text = customer.Customer_JobUnit;
                    entJobDeanery.Text = customer.Customer_JobDeanery;

                    entJobHistory.Text = customer.Customer_JobHistory;
                    entJobEmail.Text = customer.Customer_JobEmail;
                    entJobPhone.Text = customer.Customer_JobPhone;
                    entJobAddress.Text = customer.Customer_JobAddress;

                    #endregion

                    #region Fields that hold until user updates the Customer Info

                    // These values come from the record only to be sent back unchanged on save;
                    // see the property block above.
                    Customer_AccountNo = customer.Customer_AccountNo;
                    Customer_Active = customer.Customer_Active;
                    Customer_Bank = customer.Customer_Bank;
                    Customer_Barcode = customer.Customer_Barcode;
                    Customer_CardNo = customer.Customer_CardNo;
                    Customer_CompanyType = customer.Customer_CompanyType;
                    Customer_IsTeacher = customer.Customer_IsTeacher;
                    Customer_IsCompany = customer.Customer_IsCompany;
                    Customer_UserID = customer.Customer_UserID;
                    Customer_Picture = customer.Customer_Picture;
                    Customer_Sheba = customer.Customer_Sheba;

                    #endregion

                    //Select City
                    if (customer.Customer_Province_Ref.HasValue)
                    {
                        index = provinceList.FindIndex(x =>
                                         x.Province_ID == customer.Customer_Province_Ref);
                        if (index > -1)
                        {
                            // The change handler is detached while the province is set in code.
                            // Otherwise ProvincePicker_SelectedIndexChanged would load cities
                            // itself and select the first one, overwriting the customer's saved
                            // city. The handler is reattached so later user changes still load
                            // cities.
                            ProvincePicker.SelectedIndexChanged -= ProvincePicker_SelectedIndexChanged;
                            ProvincePicker.SelectedItem = provinceList[index];
                            ProvincePicker.SelectedIndexChanged += ProvincePicker_SelectedIndexChanged;
                            // Cities are fetched directly here, so the saved city can be looked up
                            // in the exact list bound to CityPicker.
                            var cityList = await apiBase.SelectAllCityAsync(provinceList[index].Province_ID.ToString());
                            CityPicker.ItemsSource = cityList;
                            // Select Customer's City
                            if (customer.Customer_City_Ref.HasValue)
                            {
                                // The city is only looked for when the province matched. A saved
                                // city with an unknown province leaves both pickers empty.
                                index = cityList.FindIndex(x =>
                                                 x.City_ID == customer.Customer_City_Ref);

                                if (index > -1)
                                {
                                    CityPicker.SelectedItem = cityList[index];
                                }
                            }
                        }
                    }


                    //Select Customer's Country
                    index = countriesList.FindIndex(x =>x.Country_ID == customer.Customer_Country_Ref);
                    if(index > -1) { CountryPicker.SelectedItem = countriesList[index]; }

                    //Select Customer's MarriageType
                    index = MarriageTypeList.FindIndex(x =>
                                                 x.ID == customer.Customer_MarriageType);

                    if (index > -1)
                    {
                        MarriageTypePicker.SelectedItem = MarriageTypeList[index];
                    }

                    //Select Customer's Sex
                    index = SexList.FindIndex(x =>
                                                 x.ID == customer.Customer_Sex);

                    if (index > -1)
                    {
                        SexPicker.SelectedItem = SexList[index];
                    }

                    //Select Customer's Religion
                    index = religionList.FindIndex(x =>
                                        x.Religion_ID == customer.Customer_Religion_Ref);

                    if (index > -1) { ReligionPicker.SelectedItem = religionList[index]; }

                    //Select Customer's Education status
                    index = EducationStatusList.FindIndex(x =>
                                                 x.ID == customer.Customer_Education_Status);

                    if (index > -1)
                    {
                        EducationStatusPicker.SelectedItem = EducationStatusList[index];
                    }

                    //Select Customer's Diploma (مقطع تحصیلی)
                    index = diplomaList.FindIndex(x =>
                                        x.Diploma_ID == customer.Customer_Diploma_Ref);

                    if (index > -1) { DiplomaPicker.SelectedItem = diplomaList[index]; }

                    //Select Customer's Education (رشته تحصیلی)
                    index = educationList.FindIndex(x =>
                                        x.Education_ID == customer.Customer_Education_Ref);

                    if (index > -1) { EducationPicker.SelectedItem = educationList[index]; }

                    //Select Customer's Job (حوزه شغلی)
                    index = jobList.FindIndex(x =>
                                        x.Job_ID == customer.Customer_Job_Ref);

                    if (index > -1) { JobPicker.SelectedItem = jobList[index]; }

                    //Select Phones
                    List<CustomerPhone> phoneList = await apiCustomer.SelectAllCustomerPhoneAsync(Settings.Customer_ID, Settings.AccessToken);
                    PhonesListView.ItemsSource = phoneList;

                    //Select Attachments
                    attachList = await apiCustomer.SelectAllCustomerAttachmentAsync(Settings.Customer_ID, Settings.AccessToken);
                    AttachmentListView.ItemsSource = attachList;

                    //Select Education History
                    List<Pub_EducationHistory> historyList = await apiCustomer.SelectAllEducationHistoryAsync(Settings.Customer_ID, Settings.AccessToken);
                    HistoryListView.ItemsSource = historyList;
                    
                }
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // If access token expired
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

        #region Static Pickers - آماده سازویژگی های جنسیت و وضعیت تاهل
        /// <summary>
        /// Builds the three fixed option lists. Each has IDs 0, 1 and 2, with 0 as the unspecified
        /// option, and the chosen ID is the value saved on the customer.
        /// </summary>
        void InitStaticPickers()
        {
            MarriageTypeList = new List<StaticPickerModel>();
            MarriageTypeList.Add(new StaticPickerModel() { ID = 0, Name = "نامشخص" });
            MarriageTypeList.Add(new StaticPickerModel() { ID = 1, Name = "متاهل" });
            MarriageTypeList.Add(new StaticPickerModel() { ID = 2, Name = "مجرد" });
            MarriageTypePicker.ItemsSource = MarriageTypeList;

            SexList = new List<StaticPickerModel>();
            SexList.Add(new StaticPickerModel() { ID = 0, Name = "نامشخص" });
            SexList.Add(new StaticPickerModel() { ID = 1, Name = "مرد" });
            SexList.Add(new StaticPickerModel() { ID = 2, Name = "زن" });
            SexPicker.ItemsSource = SexList;

            EducationStatusList = new List<StaticPickerModel>();
            EducationStatusList.Add(new StaticPickerModel() { ID = 0, Name = "نامشخص" });
            EducationStatusList.Add(new StaticPickerModel() { ID = 1, Name = "در حال تحصیل" });
            EducationStatusList.Add(new StaticPickerModel() { ID = 2, Name = "فارغ التحصیل" });
            EducationStatusPicker.ItemsSource = EducationStatusList;
        }
        #endregion

        #region Phones
        /// <summary>
        /// ManagePhones with id 0 opens the popup for a new phone. Show resolves to a bool, and the
        /// list is reloaded only when it returns true.
        /// </summary>
        private async void btnAllPhone_Clicked(object sender, EventArgs e)
        {
            var managePhone = new ManagePhones(0);
            bool result = await managePhone.Show();
            if (result)
            {
                await GetPhones();
            }
        }
        private async void btnEditPhone_Clicked(object sender, EventArgs e)
        {
            // The edit button's CommandParameter carries the phone row's ID. It is parsed to long
            // and passed to the popup, so that row is edited instead of a new one being created.
            long id = Int64.Parse((sender as Button).CommandParameter.ToString());
            var managePhone = new ManagePhones(id);
            bool result = await managePhone.Show();
            if (result)
            {
                await GetPhones();
            }
        }
        /// <summary>
        /// Deletes a phone after a yes/no confirmation. The server reply "1" is treated as success
        /// and triggers a reload; any other reply string is shown to the user as is.
        /// </summary>
        private async void btnDeletePhone_Clicked(object sender, EventArgs e)
        {
            bool result = await DisplayAlert("اخطار", "آیا این شماره حذف شود؟", "بله", "خیر");
            if (result)
            {
                try
                {
                    ApiCustomer apiCustomer = new ApiCustomer();
                    long id = Int64.Parse((sender as Button).CommandParameter.ToString());
                    string res = await apiCustomer.DeleteCustomerPhoneAsync(id.ToString(), Settings.AccessToken);
                    if (res == "1")
                    {
                        await GetPhones();
                    }
                    else
                    {
                        await DisplayAlert("پیام", res, "تایید");
                    }
                }
                catch (Exception ex)
                {
                    // No overlay is shown during the delete, so this catch only chooses between
                    // the Login page and a toast.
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
        #endregion

        #region Handle Birthday and Marriage date
        /// <summary>
        /// A single tap handler serves both date rows, and the tapped layout decides which entry is
        /// updated and which date field is set. Existing entry text is converted back from Persian
        /// to a DateTime to seed the picker, and empty or null text seeds it with null instead.
        /// </summary>
        private async void TapDatePicker_Tapped(object sender, EventArgs e)
        {
            Entry entryDate = null;
            if (sender == stackBDate)
            {
                entryDate = entBirthday;
            }
            if (sender == stackMarDate)
            {
                entryDate = entMarDate;

            }
            if (entryDate != null)
            {
                if (entryDate.Text != "" && entryDate.Text != null)
                {

                    string date = entryDate.Text;
                    DateTime bdate = GlobalFunctions.ConvertPersianDate(date);

                    var myDatePicker = new MyDatePicker(bdate);
                    var result = await myDatePicker.Show();

                    {
                        // The sender is checked again here because entryDate alone does not tell
                        // which DateTime field to update.
                        if (sender == stackBDate)
                        {
                            Birthday = result;

                        }
                        if (sender == stackMarDate)
                        {
                            MariageDate = result;

                        }

                        // The entry shows the Persian form of the picked date, while the field set
                        // above keeps the value that save sends.
                        entryDate.Text = GlobalFunctions.PersianDate(result);
                    }
                }
                else
                {
                    // With no current text, the picker opens without a starting date.
                    var myDatePicker = new MyDatePicker(null);
                    var result = await myDatePicker.Show();

                    {
                        if (sender == stackBDate)
                        {
                            Birthday = result;

                        }
                        if (sender == stackMarDate)
                        {
                            MariageDate = result;

                        }

                        entryDate.Text = GlobalFunctions.PersianDate(result);
                    }
                }

                
            }
        }
        /// <summary>
        /// Clears both the stored value and the shown text, so the next save sends no birthday.
        /// </summary>
        private void btnClearBirthday_Clicked(object sender, EventArgs e)
        {
            Birthday = null;
            entBirthday.Text = "";
        }
        /// <summary>
        /// Clears the marriage date the same way, resetting both MariageDate and entMarDate.
        /// </summary>
        private void Handle_Clicked(object sender, EventArgs e)
        {
            MariageDate = null;
            entMarDate.Text = "";
        }

        #endregion

        #region Cities
        /// <summary>
        /// Runs when the user picks a province; during the initial load it is detached. It loads
        /// that province's cities and selects the first one, so the city chosen always belongs to
        /// the new province. It calls ShowLoadingPage without InitLoadingPage, so it relies on an
        /// overlay already initialised by an earlier load.
        /// </summary>
        private async void ProvincePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ProvincePicker.SelectedItem != null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    ApiBase apiBase = new ApiBase();

                    string pId = (ProvincePicker.SelectedItem as Pub_Province).Province_ID.ToString();
                    var cities = await apiBase.SelectAllCityAsync(pId);
                    CityPicker.ItemsSource = cities;
                    // The first city is selected only when the list is non-empty.
                    if (cities.Count > 0)
                    {
                        CityPicker.SelectedIndex = 0;
                    }
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // If access token expired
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
        #endregion

        #region Save
        /// <summary>
        /// Validates the optional password change, asks for confirmation, then sends the whole
        /// customer record. The password is checked only when something was typed: fewer than 6
        /// characters is rejected, so 5 fails and 6 passes, and it must exactly match the
        /// confirmation entry. Either failure returns before the confirmation dialog appears.
        /// </summary>
        private async void btnSave_clicked(object sender, EventArgs e)
        {
            #region uPassword
            if (!string.IsNullOrEmpty(entPassword.Text))
            {
                if (entPassword.Text.Length < 6)
                {
                    await DisplayAlert("خطا", "طول رمز باید بیشتر از ۵ حرف باشد", "تایید");
                    return;
                }
                if (entPassword.Text!=entPasswordConfirm.Text)
                {
                    await DisplayAlert("خطا", "رمز جدید و تکرار آن باید برابر باشند", "تایید");
                    return;
                }
            }
            #endregion
            bool result = await DisplayAlert("اخطار", "آیا اطلاعات ذخیره شود؟", "بله", "خیر");
            if (result)
            {
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var customer = new Pub_Customer();
                // An empty password entry keeps the value held in Customer_Password, so the update
                // does not replace the password with nothing.
                if (!string.IsNullOrEmpty(entPassword.Text))
                    customer.Customer_Password = entPassword.Text;
                else
                    customer.Customer_Password = Customer_Password;
                // The IDs come from the signed-in session in Settings rather than from the form,
                // and both are parsed from strings.
                customer.Customer_ID = Int64.Parse(Settings.Customer_ID);
                customer.Customer_Company_Ref = Int64.Parse(Settings.Company_ID);
                customer.Customer_AccountNo = Customer_AccountNo;
                customer.Customer_Active = Customer_Active;
                customer.Customer_Bank = Customer_Bank;
                customer.Customer_Barcode = Customer_Barcode;
                customer.Customer_CardNo = Customer_CardNo;
                customer.Customer_CompanyType = Customer_CompanyType;
                customer.Customer_IsTeacher = Customer_IsTeacher;
                customer.Customer_IsCompany = Customer_IsCompany;
                customer.Customer_UserID = Customer_UserID;
                customer.Customer_Picture = Customer_Picture;
                customer.Customer_Sheba = Customer_Sheba;

                customer.Customer_FName = entFName.Text;
                customer.Customer_LName = entLName.Text;
                customer.Customer_NCode = entNCode.Text;
                customer.Customer_Shsh = entShsh.Text;
                customer.Customer_SerialSh = entSerial.Text;
                customer.Customer_Father = entFatherName.Text;
                customer.Customer_BirthLocation = entBLocation.Text;
                customer.Customer_ExportFrom = entExportFrom.Text;
                customer.Customer_LFName = entLFName.Text;
                customer.Customer_LLName = entLLName.Text;
                customer.Customer_Address = entAddress.Text;
                customer.Customer_Email = entEmail.Text;
                customer.Customer_Description = entDescription.Text;
                customer.Customer_PostalCode = entPostalCode.Text;
                // The held DateTime values are sent, not the Persian text, and null means no date.
                customer.Customer_BirthDay = Birthday;
                customer.Customer_MarriageDate = MariageDate;

                customer.Customer_University = entUniversity.Text;
                customer.Customer_DiplomaYear = entDiplomaYear.Text;
                customer.Customer_Average = entAverage.Text;

                customer.Customer_JobPlaceName = entJobPlaceName.Text;
                customer.Customer_JobPlaceType = entJobPlaceType.Text;
                customer.Customer_JobUnit = entJobUnit.Text;
                customer.Customer_JobDeanery = entJobDeanery.Text;
                customer.Customer_JobHistory = entJobHistory.Text;
                customer.Customer_JobEmail = entJobEmail.Text;
                customer.Customer_JobPhone = entJobPhone.Text;
                customer.Customer_JobAddress = entJobAddress.Text;

                // Each picker reference is set only when something is selected. Otherwise the
                // property keeps whatever value Pub_Customer starts with. The ID is converted to
                // long through its string form.
                if (CountryPicker.SelectedItem != null)
                {
                    customer.Customer_Country_Ref = Int64.Parse((CountryPicker.SelectedItem as Pub_Country).Country_ID.ToString());
                }
                if (ReligionPicker.SelectedItem != null)
                {
                    customer.Customer_Religion_Ref = Int64.Parse((ReligionPicker.SelectedItem as Pub_Religion).Religion_ID.ToString());
                }
                if (ProvincePicker.SelectedItem != null)
                {
                    customer.Customer_Province_Ref = Int64.Parse((ProvincePicker.SelectedItem as Pub_Province).Province_ID.ToString());
                }
                if (CityPicker.SelectedItem != null)
                {
                    customer.Customer_City_Ref = Int64.Parse((CityPicker.SelectedItem as Pub_City).City_ID.ToString());
                }
                if (MarriageTypePicker.SelectedItem != null)
                {
                    customer.Customer_MarriageType = (MarriageTypePicker.SelectedItem as StaticPickerModel).ID;
                }
                if (SexPicker.SelectedItem != null)
                {
                    customer.Customer_Sex = (SexPicker.SelectedItem as StaticPickerModel).ID;
                }
                if (EducationStatusPicker.SelectedItem != null)
                {
                    // The status ID is narrowed to byte through its string form. Its values 0 to 2
                    // fit within that range.
                    customer.Customer_Education_Status = Byte.Parse((EducationStatusPicker.SelectedItem as StaticPickerModel).ID.ToString());
                }
                if (DiplomaPicker.SelectedItem != null)
                {
                    customer.Customer_Diploma_Ref = Int64.Parse((DiplomaPicker.SelectedItem as Pub_Diploma).Diploma_ID.ToString());
                }
                if (EducationPicker.SelectedItem != null)
                {
                    customer.Customer_Education_Ref = Int64.Parse((EducationPicker.SelectedItem as Pub_Education).Education_ID.ToString());
                }
                if (JobPicker.SelectedItem != null)
                {
                    customer.Customer_Job_Ref = Int64.Parse((JobPicker.SelectedItem as Pub_Job).Job_ID.ToString());
                }

                try
                {
                    ApiCustomer apiCustomer = new ApiCustomer();
                    // The update call needs the customer ID, the branch and the access token from
                    // Settings. Whatever string the server returns is shown to the user verbatim.
                    string response = await apiCustomer.UpdateCustomerAsync(Settings.Customer_ID, Settings.Branch_ID, customer, Settings.AccessToken);
                    // The overlay is hidden before the result alert is awaited, so the alert is
                    // not shown behind it.
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();

                    await DisplayAlert("پیام", response, "تایید");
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
        #endregion

        #region History - سوابق تحصیلی
        /// <summary>
        /// Adds an education-history entry through the ManageEduHistory popup with id 0, reloading
        /// the list only when the popup returns true.
        /// </summary>
        private async void btnAddHistory_Clicked(object sender, EventArgs e)
        {
            var manageHistory = new ManageEduHistory(0);
            bool result = await manageHistory.Show();
            if (result)
            {
                await GetHistory();
            }
        }
        /// <summary>
        /// The button's CommandParameter supplies the history row's ID, which selects that row for
        /// editing in the popup.
        /// </summary>
        private async void btnEditHistory_Clicked(object sender, EventArgs e)
        {
            long id = Int64.Parse((sender as Button).CommandParameter.ToString());
            var manageHistory = new ManageEduHistory(id);
            bool result = await manageHistory.Show();
            if (result)
            {
                await GetHistory();
            }
        }
        /// <summary>
        /// Deletes a history row after confirmation. The server reply "1" means success and
        /// triggers a reload; any other reply is shown to the user.
        /// </summary>
        private async void btnDeleteHistory_Clicked(object sender, EventArgs e)
        {
            bool result = await DisplayAlert("اخطار", "آیا این سابقه حذف شود؟", "بله", "خیر");
            if (result)
            {
                try
                {
                    ApiCustomer apiCustomer = new ApiCustomer();
                    long id = Int64.Parse((sender as Button).CommandParameter.ToString());
                    string res = await apiCustomer.DeleteEducationHistoryAsync(id.ToString(), Settings.AccessToken);
                    if (res == "1")
                    {
                        await GetHistory();
                    }
                    else
                    {
                        await DisplayAlert("پیام", res, "تایید");
                    }
                }
                catch (Exception ex)
                {
                    // No overlay is involved here, so errors go straight to Login or a toast.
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
        #endregion

        #region Attachment
        /// <summary>
        /// Downloads an attachment from the server's Files folder, using the file name stored in
        /// the button's CommandParameter. The progress label is found by name inside the button's
        /// parent StackLayout, so the row template must keep the button directly inside a
        /// StackLayout that contains lblPercent. An empty file name starts no download.
        /// </summary>
        private void BtnDownload_clicked(object sender, EventArgs e)
        {
            // check for internet connection
            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                try
                {
                    string fileName = (sender as Button).CommandParameter.ToString();
                    

                    Label lblPercent =(Label)((sender as Button).Parent as StackLayout).FindByName("lblPercent");
                    if (fileName != "")
                    {
                        // The URL is Settings.Web_URL followed by "/Files/" and the file name.
                        var dl = new Downloader(Settings.Web_URL + "/Files/" + fileName);

                        // Subscribing to DownloadFile object property changes.
                        dl.File.PropertyChanged += (sender1, e1) => {

                            // Check if property is status in order
                            // to determine whether download is completed.
                            if (e1.PropertyName == "Status")
                            {
                                // Get download file current status.
                                switch (((IDownloadFile)sender1).Status)
                                {
                                    // On completion the label is hidden and DownloadFinished is
                                    // sent, which the constructor's subscription shows as an
                                    // alert.
                                    case Plugin.DownloadManager.Abstractions.DownloadFileStatus.COMPLETED:
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            lblPercent.IsVisible = false;
                                        });
                                        MessagingCenter.Send<EditProfile>(this, "DownloadFinished");
                                        break;
                                    // Canceled and failed downloads only hide the label and show
                                    // no message.
                                    case Plugin.DownloadManager.Abstractions.DownloadFileStatus.CANCELED:
                                    case Plugin.DownloadManager.Abstractions.DownloadFileStatus.FAILED:
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            lblPercent.IsVisible = false;
                                        });
                                        break;
                                    // Any other status shows the label so progress can be
                                    // displayed.
                                    default:
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            lblPercent.IsVisible = true;
                                        });
                                        break;
                                }
                            }
                            // Percentages are recalculated whenever either byte count changes. The
                            // values are floats to avoid integer division; for example, 512
                            // written of 2048 expected gives 0.25 × 100, rounded to 25, shown as
                            // "(25%)". The total > 0 check skips the update while the size is
                            // unknown, which avoids dividing by zero.
                            if (e1.PropertyName == "TotalBytesWritten" || e1.PropertyName == "TotalBytesExpected")
                            {
                                float total = ((IDownloadFile)sender1).TotalBytesExpected;
                                float written = ((IDownloadFile)sender1).TotalBytesWritten;

                                // Only display percentage if total are larger than zero.
                                if (total > 0)
                                {
                                    double percentage = Math.Round((double)((written / total) * 100));
                                    Device.BeginInvokeOnMainThread(() => {
                                            lblPercent.Text = $"({percentage.ToString()}%)";
                                    });
                                    
                                }
                            }
                        };
                        dl.StartDownloading(true);
                    }
                }
                catch (Exception ex)
                {
                    // Errors while setting up the download are shown as a long toast with the
                    // exception message.
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
            else
            {
                string msg = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(msg);
            }


        }

        /// <summary>
        /// Opens the upload popup with the current attachments and the "student" type. If it
        /// returns true, the attachment list is reloaded, which also refreshes attachList for the
        /// next upload.
        /// </summary>
        private async void btnAddAttachment_Clicked(object sender, EventArgs e)
        {
            var photoUploader = new PhotoUploader();
            photoUploader.AttachmentList = attachList;
            photoUploader.For = "student";
            bool result = await photoUploader.Show();
            if (result)
            {
                await GetAttachments();
            }
        }
        #endregion

    }
}
