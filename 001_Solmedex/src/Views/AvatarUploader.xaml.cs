/*
 * A popup that lets the user pick a gallery photo or take a camera photo, previews it, uploads it,
 * and records the returned file name as the customer's picture. The picked or captured file is
 * kept in _mediafile, which the pick, capture and save handlers share. Show pushes the popup and
 * returns a task that completes with the uploaded file name. It completes with null if the popup
 * disappears without a successful save. A successful save also sends "RefreshAvatar" through
 * MessagingCenter.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Solmedex.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvatarUploader : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Holds the result of the latest pick or capture; a cancelled pick or capture sets it to
        /// null.
        /// </summary>
        private MediaFile _mediafile;
        /// <summary>
        /// Stays null unless Show is called, so the null-conditional calls below do nothing when
        /// the popup was opened some other way.
        /// </summary>
        TaskCompletionSource<string> _tcs = null;

        public AvatarUploader()
        {
            InitializeComponent();
        }

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            // The media plugin is initialised before its capability flags are read.
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("خطا", "انتخاب عکس در دسترس نمی باشد", "تایید");
                return;
            }
            _mediafile = await CrossMedia.Current.PickPhotoAsync();
            if (_mediafile == null) return;
            // FromStream takes a factory, so GetStream is called again each time the image source
            // needs data instead of one stream being reused.
            imgPreview.Source = ImageSource.FromStream(() =>
            {
                return _mediafile.GetStream();
            });
        }

        private async void Handle_Clicked_1(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlert("خطا", "دوربین در دسترس نمی باشد", "تایید");
                return;
            }
            // The front camera is the default, cropping is allowed, the largest side is limited to
            // 2000 pixels at JPEG quality 75, and a copy is saved to the album.
            _mediafile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                Directory = "files",
                SaveToAlbum = true,
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                PhotoSize = PhotoSize.MaxWidthHeight,
                MaxWidthHeight = 2000,
                DefaultCamera = CameraDevice.Front,
                AllowCropping=true
            });
            if (_mediafile == null) return;
            imgPreview.Source = ImageSource.FromStream(() =>
            {
                return _mediafile.GetStream();
            });
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (_mediafile == null)
            {
                await DisplayAlert("خطا", "تصویری انتخاب نشده است", "تایید");
                return;
            }

            try
            {
                Xamarin.Forms.DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                Xamarin.Forms.DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiBase apiBase = new ApiBase();
                // The image is uploaded first; the customer record is updated only with a
                // non-empty file name from that upload. A null or empty name just hides the loader
                // and leaves the popup open.
                string fileName = await apiBase.UploadImage(_mediafile, Solmedex.Helpers.Settings.AccessToken);
                if (!String.IsNullOrEmpty(fileName))
                {
                    ApiCustomer apiCustomer = new ApiCustomer();
                    string response = await apiCustomer.UpdateCustomerPicAsync(Solmedex.Helpers.Settings.Customer_ID, fileName, Solmedex.Helpers.Settings.AccessToken);

                    Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();

                    // "1" means the picture was saved; any other response text is shown to the
                    // user unchanged.
                    if (response == "1")
                    {
                        Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        await DisplayAlert("پیام", "فایل با موفقیت ثبت شد", "تایید");
                        // SetResult runs before PopAsync. When OnDisappearing later calls
                        // TrySetResult(null), the task is already complete, so the caller receives
                        // the file name.
                        _tcs?.SetResult(fileName);
                        MessagingCenter.Send(this, "RefreshAvatar");
                        await PopupNavigation.Instance.PopAsync();
                    }
                    else
                    {
                        Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        await DisplayAlert("پیام", response, "تایید");
                    }
                }
                else
                {
                    Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                }
            }
            catch (Exception ex)
            {
                Xamarin.Forms.DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    Xamarin.Forms.DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }

        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Closing by cancel or back completes the pending task with null, so a caller awaiting
        /// Show does not wait forever.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _tcs?.TrySetResult(null);
        }

        public async Task<string> Show()
        {

            // A new completion source is made for each call, before the push, so it already exists
            // when the popup disappears.
            _tcs = new TaskCompletionSource<string>();
            await PopupNavigation.Instance.PushAsync(this);
            return await _tcs.Task;
        }
    }
}
