/*
 * Popup for sending one photo attachment for the current customer. When it appears, it loads the
 * attachment types for the company and the For role. Types already present in AttachmentList are
 * dropped, and the names of required types get a suffix. The user picks or takes a photo into
 * _mediafile, then submits. The image is uploaded first, and the returned file name is saved as a
 * CustomerAttachment. Show returns true after a successful save and false when the popup is
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Solmedex.Views {
    public partial class PhotoUploader : PopupPage {
        #region Fileds
        /// <summary>
        /// Holds the most recent picked or captured photo, which the two photo handlers write and
        /// the submit handler reads.
        /// </summary>
        private Plugin.Media.Abstractions.MediaFile _mediafile;
        #endregion Fileds

        #region Properties

        /// <summary>
        /// Must be assigned before the page appears, because fillAttachmentType searches it for
        /// types already sent.
        /// </summary>
        public List<CustomerAttachment> AttachmentList { get; set; }
        /// <summary>
        /// Passed to SelectAllAttachmentTypeAsync and compared in fillAttachmentType; any value
        /// other than "student" or "teacher" uses the personnel flag.
        /// </summary>
        public string For { get; set; } //student - teacher - employer
        private TaskCompletionSource<bool> _tcs = null;

        #endregion Properties
        #region Constructor And Method

        public PhotoUploader() {
            InitializeComponent();
        }
        protected override async void OnAppearing() {
            base.OnAppearing();
            var accessTest = Connectivity.NetworkAccess;

            // Types are loaded only when NetworkAccess reports full internet; otherwise a short
            // message is shown and the picker stays empty.
            if (accessTest == NetworkAccess.Internet) {
                await fillAttachmentType();
            }
            else {
                var messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>()
                    .ShortTime(messsge);
            }
        }
        /// <summary>
        /// Each exit path hides the loading page, including the early return and the catch block.
        /// </summary>
        async private Task fillAttachmentType() {
            try {


                int index = -1;
                DependencyService.Get<ILodingPageService>()
                       .InitLoadingPage(new LoadingIndicatorPage1());

                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                var apiBase = new ApiBase();
                var attachmentTypeList = await apiBase.SelectAllAttachmentTypeAsync(Settings.Company_ID, For);
                var finalList = new List<Pub_AttachmentType>();

                // With no types for this company and role, the preview and both photo buttons are
                // hidden, so nothing can be submitted.
                if (attachmentTypeList.Count == 0) {
                    lblMsg.Text = "لازم نیست چیزی بفرستید!";
                    lblMsg.IsVisible = true;
                    imgPreview.IsVisible = false;
                    btnPick.IsVisible = false;
                    btnTake.IsVisible = false;
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();

                    return;
                }

                for (int i = 0; i < attachmentTypeList.Count; i++) {
                    // Keeps a type only if no existing attachment refers to its ID. For example,
                    // with types 1, 2 and 3 and an existing attachment for 2, finalList holds 1
                    // and 3.
                    index = AttachmentList.FindIndex(x => x.Attachment_AttachmentType_Ref == attachmentTypeList[i].AttachmentType_ID);
                    if (index < 0) {
                        // Edits the names on the returned objects, so the suffix shows in the
                        // picker for types flagged as required for this role.
                        if (For == "student") {
                            if (attachmentTypeList[i].AttachmentType_ForceForStudent)
                                attachmentTypeList[i].AttachmentType_Name += " (ضروری)";
                        }
                        else if (For == "teacher") {
                            if (attachmentTypeList[i].AttachmentType_ForceForTeacher)
                                attachmentTypeList[i].AttachmentType_Name += " (ضروری)";
                        }
                        else {
                            if (attachmentTypeList[i].AttachmentType_ForceForPersonnel)
                                attachmentTypeList[i].AttachmentType_Name += " (ضروری)";
                        }
                        finalList.Add(attachmentTypeList[i]);
                    }
                }

                //تایپی که قبلا انتخاب شده -- فقط یک بار میتوان ارسال کرد
                pickerAttachType.ItemsSource = finalList;
                // When every type has already been sent, the form is disabled the same way as for
                // an empty type list; otherwise the first remaining type is preselected.
                if (finalList.Count == 0) {
                    lblMsg.Text = "همه ضمايم قبلا ارسال شده است";
                    lblMsg.IsVisible = true;
                    imgPreview.IsVisible = false;
                    btnPick.IsVisible = false;
                    btnTake.IsVisible = false;
                }
                else {
                    pickerAttachType.SelectedIndex = 0;
                }
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex) {
                DependencyService.Get<ILodingPageService>()
                                      .HideLoadingPage();
                // An error whose message contains "401" sends the user to Login; any other error
                // is shown with its message appended.
                if (ex.Message.Contains("401")) {
                    await Navigation.PushAsync(new Login());
                }
                else {
                    var messsge = "متاسفانه خطایی رخ داده است" + ex.Message;
                    DependencyService.Get<IMessage>()
                                        .LongTime(messsge);
                }
            }
        }

        #endregion Constructor And Method
        #region Event Method
        /// <summary>
        /// Initialize must complete before the support flags are read. PickPhotoAsync returns null
        /// on cancel, and the method then returns without changing the preview.
        /// </summary>
        private async void Handle_Clicked(object sender, EventArgs e) {
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsPickPhotoSupported) {
                await DisplayAlert("خطا", "انتخاب عکس در دسترس نمی باشد", "تایید");
                return;
            }
            _mediafile = await CrossMedia.Current.PickPhotoAsync(null);
            if (_mediafile == null)
                return;
            // The factory asks _mediafile for a stream each time the image source loads it.
            imgPreview.Source = ImageSource.FromStream(() => {
                return _mediafile.GetStream();
            });
        }
        private async void Handle_Clicked_1(object sender, EventArgs e) {
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported) {
                await DisplayAlert("خطا", "دوربین در دسترس نمی باشد", "تایید");
                return;
            }
            // Opens the front camera, lets the user crop, saves a copy to the album, and scales
            // the photo to at most 1000 pixels on its longer side at quality 75.
            _mediafile = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions {
                Directory = "files",
                SaveToAlbum = true,
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                MaxWidthHeight = 1000,
                DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front,
                AllowCropping = true
            });
            if (_mediafile == null)
                return;
            imgPreview.Source = ImageSource.FromStream(() => {
                return _mediafile.GetStream();
            });
        }
        /// <summary>
        /// Both checks run before the loading page is shown, so their alerts do not appear over it.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e) {
            if (_mediafile == null) {
                await DisplayAlert("خطا", "تصویری انتخاب نشده است", "تایید");
                return;
            }
            if (pickerAttachType.SelectedItem == null) {
                await DisplayAlert("خطا", "نوع ضمیمه را انتخاب نمایید", "تایید");
                return;
            }

            //شروع لودینگ----


            try {
                DependencyService.Get<ILodingPageService>()
                   .InitLoadingPage(new LoadingIndicatorPage1());

                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var apiBase = new ApiBase();
                // An empty or null file name from the upload is treated as failure, and nothing is
                // saved.
                var fileName = await apiBase.UploadImage(_mediafile, Settings.AccessToken);
                if (!string.IsNullOrEmpty(fileName)) {
                    var apiCustomer = new ApiCustomer();
                    var attachment = new CustomerAttachment();
                    // long.Parse throws if Customer_ID is not numeric; the catch below then
                    // reports the error.
                    attachment.Attachment_Customer_Ref = long.Parse(Settings.Customer_ID);
                    attachment.Attachment_AttachmentType_Ref = (pickerAttachType.SelectedItem as Pub_AttachmentType).AttachmentType_ID;
                    attachment.Attachment_FileName = fileName;
                    var resp = await apiCustomer.SaveCustomerAttachmentAsync(attachment, Settings.AccessToken);
                    // The loading page is hidden before any dialog, on both the success and the
                    // failure paths.
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // Only the response string "1" counts as success; any other text is shown to
                    // the user as is.
                    if (resp == "1") {
                        await DisplayAlert("پیام", "فایل با موفقیت ثبت شد", "تایید");
                        _tcs?.SetResult(true);
                        await PopupNavigation.Instance.PopAsync(true);
                    }
                    else {
                        await DisplayAlert("پیام", resp, "تایید");
                    }
                }
                else {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
            catch (Exception ex) {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401")) {
                    await Navigation.PushAsync(new Login());
                }
                else {
                    var messsge = "متاسفانه خطایی رخ داده است" + ex.Message;
                    DependencyService.Get<IMessage>()
                                        .LongTime(messsge);
                }
            }
        }

        /// <summary>
        /// Cancelling closes the popup and completes Show with false.
        /// </summary>
        async private void Button_Clicked_1(object sender, EventArgs e) {
            await PopupNavigation.Instance.PopAsync(true);
            _tcs?.SetResult(false);
        }
        /// <summary>
        /// Completes when the submit handler sets true or the cancel handler sets false.
        /// </summary>
        async public Task<bool> Show() {
            _tcs = new TaskCompletionSource<bool>();
            await PopupNavigation.Instance.PushAsync(this, true);
            return await _tcs.Task;
        }

        #endregion Event Method
    }
}
