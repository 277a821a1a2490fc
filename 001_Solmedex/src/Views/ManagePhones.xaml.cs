/*
 * Shows a popup form for adding or editing one of the customer's phone numbers and reports whether
 * it was saved. When online, it loads the company's phone types into a picker. In edit mode it
 * then fetches the stored phone and selects its type from that same list. Save checks the type and
 * number, builds a CustomerPhone and posts it. Show awaits a TaskCompletionSource that the save
 * handler completes with true and the cancel handler with false.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Solmedex.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    public partial class ManagePhones : PopupPage
    {
        /// <summary>
        /// Zero means a new phone. A nonzero ID from the second constructor makes fillPhoneType
        /// load that phone and makes the save update it.
        /// </summary>
        public long CustomerPhoneRel_ID { get; private set; }

        /// <summary>
        /// Null until Show runs, so the button handlers complete it through ?.
        /// </summary>
        private TaskCompletionSource<bool> _tcs = null;

        public ManagePhones()
        {
            InitializeComponent();
        }
        public ManagePhones(long ID)
        {
            InitializeComponent();
            CustomerPhoneRel_ID = ID;
        }
        /// <summary>
        /// With internet access, the phone types are loaded on every appearance, whether or not an
        /// ID was given. Without access, the picker stays empty and only a short message is shown.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            NetworkAccess accessType = Connectivity.NetworkAccess;
            if (accessType == NetworkAccess.Internet)
            {
                await fillPhoneType();
            }
            else
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }
        }
        /// <summary>
        /// The type list is bound before the phone is fetched, so that the stored type reference
        /// can be matched against the exact objects in the picker.
        /// </summary>
        private async Task fillPhoneType()
        {
            try
            {
                int index = -1;
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                Services.ApiBase apiBase = new Services.ApiBase();
                var phoneTypeList = await apiBase.SelectAllPhoneTypeAsync(Settings.Company_ID);
                pickerPhoneType.ItemsSource = phoneTypeList;
                if (CustomerPhoneRel_ID != 0)
                {
                    Services.ApiCustomer apiCustomer = new Services.ApiCustomer();
                    var phone = await apiCustomer.SelectCustomerPhoneAsync(CustomerPhoneRel_ID.ToString(), Settings.AccessToken);
                    if (phone != null)
                    {
                        // The match is by PhoneType_ID. With no match the index stays -1 and
                        // nothing is selected, so the save check forces the user to choose a type.
                        index = phoneTypeList.FindIndex(x => x.PhoneType_ID == phone.CustomerPhoneRel_PhoneType_Ref);
                        if (index > -1)
                        {
                            pickerPhoneType.SelectedItem = phoneTypeList[index];
                        }
                        entNumber.Text = phone.CustomerPhoneRel_Phone;
                        entDesc.Text = phone.CustomerPhoneRel_PhoneCaption;
                        switchSMS.IsToggled = phone.CustomerPhoneRel_Sms;
                    }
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
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            // A type is required: SelectedIndex is -1 until an item is chosen.
            if (pickerPhoneType.SelectedIndex < 0)
            {
                await DisplayAlert("خطا", "نوع شماره را انتخاب نمایید", "تایید");
                return;
            }
            if (string.IsNullOrEmpty(entNumber.Text))
            {
                await DisplayAlert("خطا", "شماره را وارد نمایید", "تایید");
                return;
            }
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                Services.ApiCustomer apiCustomer = new Services.ApiCustomer();
                var phone = new Model.Views.CustomerPhone();
                phone.CustomerPhoneRel_Customer_Ref = long.Parse(Settings.Customer_ID);
                phone.CustomerPhoneRel_ID = this.CustomerPhoneRel_ID;
                // The check above guarantees a selection, and the picker is filled only by
                // fillPhoneType, so the item is read as a Pub_PhoneType.
                phone.CustomerPhoneRel_PhoneType_Ref = (pickerPhoneType.SelectedItem as Model.Tables.Pub_PhoneType).PhoneType_ID;
                phone.CustomerPhoneRel_Phone = entNumber.Text;
                phone.CustomerPhoneRel_PhoneCaption = entDesc.Text;
                phone.CustomerPhoneRel_Sms = switchSMS.IsToggled;
                // The customer ID is passed both as a separate argument and inside the phone
                // object.
                String response = await apiCustomer.SaveCustomerPhoneAsync(Settings.Customer_ID, phone, Settings.AccessToken);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // "1" or "2" means success. Any other reply is shown verbatim, and the form stays
                // open.
                if (response == "1" || response == "2")
                {
                    await DisplayAlert("پیام", "شماره با موفقیت ذخیره شد", "تایید");
                    _tcs?.SetResult(true);
                    await PopupNavigation.Instance.PopAsync();

                }
                else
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
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }
        /// <summary>
        /// Cancel closes the popup first and then completes Show with false.
        /// </summary>
        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
            _tcs?.SetResult(false);
        }
        /// <summary>
        /// Returns true after a successful save or false after cancel, once the matching button
        /// handler completes the task.
        /// </summary>
        public async Task<Boolean> Show()
        {
            _tcs = new TaskCompletionSource<bool>();
            await PopupNavigation.Instance.PushAsync(this);
            return await _tcs.Task;
        }
    }
}
