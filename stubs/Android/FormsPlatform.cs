// Stand-in for Xamarin.Forms.Platform.Android: Forms' start on Android, the activity hosting a Forms application, and pages shown as native views.
using System;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        internal static bool IsInitialized;

        // Forms learns the activity it draws in; nothing of Forms can be shown before.
        public static void Init(Context activity, Bundle bundle)
        {
            // This stub only sets a flag; the real Forms.Init keeps the activity as the Forms
            // context.
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        // The application starts and its main page fills the activity's screen.
        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("You must call Xamarin.Forms.Forms.Init() before LoadApplication");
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
