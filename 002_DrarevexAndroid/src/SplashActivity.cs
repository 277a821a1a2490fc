/*
 * The launcher activity shows the splash theme, starts MainActivity at once and closes itself.
 * NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace Solmedex.Droid
{
    [Activity(Label = "Drarevex", Icon = "@drawable/icon", Theme = "@style/SplashTheme", MainLauncher = true, NoHistory = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(MainActivity));
            Finish();
            // Zero for both animations makes the switch to MainActivity instant.
            OverridePendingTransition(0, 0);
        }
    }
}
