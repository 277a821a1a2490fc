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
        }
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
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        // Android creates the started activity once the current call has returned.
        public void StartActivity(Type type)
        {
            MainLoop.Instance.Post(_ => Create(type), null);
        }

        // This phone keeps no stack of activities: a finished one is simply not shown again.
        public void Finish()
        {
        }

        // Every activity of the app finishes: the app leaves the screen.
        public void FinishAffinity()
        {
            Xamarin.Forms.Internals.Phone.Close();
        }

        /// <summary>
        /// Does nothing in this stub; Android applies the given enter and exit animations.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        internal static void Create(Type type)
        {
            ((Activity)Activator.CreateInstance(type)).OnCreate(null);
        }
    }

    // The phone's home screen: starts an app at its launcher activity.
    public static class HomeScreen
    {
        public static void Launch(Assembly app)
        {
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            MainLoop.Instance.Run(() => Activity.Create(type));
        }
    }

    // Shows its content view over the screen while it is showing.
    public class Dialog
    {
        Android.Views.View content;
        bool showing;

        public Dialog(Context context)
        {
        }

        // The loading dialog is not cancelable; this phone's back button never closes a view that takes no input.
        public void SetCancelable(bool flag)
        {
        }

        public void SetContentView(Android.Views.View view)
        {
            if (showing)
            {
                content?.Detach();
                view.Attach();
            }
            content = view;
        }

        public void Show()
        {
            if (showing)
                return;
            showing = true;
            content?.Attach();
        }

        public void Dismiss()
        {
            if (!showing)
                return;
            showing = false;
            content?.Detach();
        }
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

        /// <summary>
        /// Context and duration are ignored in this stub; on Android a Long toast stays up longer
        /// than a Short one.
        /// </summary>
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => DeviceHost.Report("toast: " + text);
    }
}
