// Stand-in for Xamarin.Android (Mono.Android): activities, dialogs, toasts, bundles, storage paths.
using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Environment
    {
        // The phone's shared storage (its Download folder is the device's download folder).
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(DeviceHost.DataFolder);
    }
}

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }
}

namespace Android.Views
{
    // A native view; a Forms page shown natively is one of these.
    public class View
    {
        public View(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; }

        internal virtual void Attach()
        {
        }

        internal virtual void Detach()
        {
        }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Service : Context
    {
    }

    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        // Android creates the started activity once the current call has returned.
        public void StartActivity(Type type)
        {
            MainLoop.Instance.Post(_ => Create(type), null);
        }

        public virtual void Finish()
        {
            IsFinishing = true;
        }

        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        internal static Activity Create(Type type)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            activity.OnCreate(null);
            return activity;
        }
    }

    // The phone's home screen: starts an app at its launcher activity.
    public static class HomeScreen
    {
        public static Activity Launch(Assembly app)
        {
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Activity activity = null;
            MainLoop.Instance.Run(() => activity = Activity.Create(type));
            return activity;
        }
    }

    public class Dialog
    {
        Android.Views.View content;

        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void SetContentView(Android.Views.View view)
        {
            if (IsShowing)
            {
                content?.Detach();
                view.Attach();
            }
            content = view;
        }

        public void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            content?.Attach();
        }

        public void Hide()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            content?.Detach();
        }

        public void Dismiss() => Hide();
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short,
        Long
    }

    public class Toast
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => DeviceHost.Report("toast: " + text);
    }
}
