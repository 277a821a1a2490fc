// Stand-in for Xamarin.Forms.Platform.Android: the activity hosting a Forms application, and pages shown as native views.
using Android.Content;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        // The application starts and its main page fills the activity's screen.
        protected void LoadApplication(Application application)
        {
            Phone.Start(application);
        }
    }

    public static class PageExtensions
    {
        public static global::Android.Views.View ToView(this Page page, Context context) => new PageView(page);
    }

    // While attached to a window (a shown dialog) the page is over everything else on the screen.
    sealed class PageView : global::Android.Views.View
    {
        readonly Page page;

        public PageView(Page page)
        {
            this.page = page;
        }

        internal override void Attach() => PopupStack.Push(page);

        internal override void Detach() => PopupStack.Remove(page);
    }
}
