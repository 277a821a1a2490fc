/*
 * Android IMessage registered with DependencyService, which shows text as a toast on the
 * application context; LongTime and ShortTime differ only in the toast duration.
 */
using Android.Widget;
using Solmedex.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(AndroidMessage))]
namespace Solmedex.Droid
{
    public class AndroidMessage : IMessage
    {
        public void LongTime(string message)
        {
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Long).Show();
        }

        public void ShortTime(string message)
        {
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Short).Show();
        }
    }
}
