// Stand-in for Xamarin.Essentials: the phone is online; opening a link shows it in the browser.
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            DeviceHost.Report("link: " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Platform
    {
    }
}
