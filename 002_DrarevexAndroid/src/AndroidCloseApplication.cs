/*
 * Android ICloseApplication registered with DependencyService, which closes the app by finishing
 * the affinity of MainActivity.Instance.
 */
using Solmedex.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(AndroidCloseApplication))]
namespace Solmedex.Droid
{
    public class AndroidCloseApplication : ICloseApplication
    {
        public void CloseApplication()
        {
            MainActivity.Instance.FinishAffinity();
        }
    }
}
