/*
 * Android ILodingPageService registered with DependencyService, which shows a Forms page converted
 * to a native view inside a non-cancelable Dialog on MainActivity.Instance. A single dialog lives
 * in _dialog. ShowLoadingPage builds a default one if InitLoadingPage was never called.
 */
using Android.App;
using Solmedex.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(AndroidLodingPageService))]
namespace Solmedex.Droid
{
    public class AndroidLodingPageService : ILodingPageService
    {
        private Dialog _dialog;

        public void InitLoadingPage(ContentPage loadingIndicatorPage = null)
        {
            // The old dialog is dismissed before the field is replaced, so it cannot stay on
            // screen without any reference left to hide it.
            _dialog?.Dismiss();
            _dialog = new Dialog(MainActivity.Instance);
            _dialog.SetCancelable(false);
            _dialog.SetContentView((loadingIndicatorPage ?? new LoadingIndicatorPage1()).ToView(MainActivity.Instance));
        }

        public void ShowLoadingPage()
        {
            if (_dialog == null)
            {
                InitLoadingPage();
            }
            _dialog.Show();
        }

        public void HideLoadingPage()
        {
            _dialog?.Dismiss();
        }
    }
}
