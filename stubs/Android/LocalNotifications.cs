// Stand-in for Plugin.LocalNotifications: a notification shows in the phone's notification shade.
using Xamarin.Forms.Internals;

namespace Plugin.LocalNotifications
{
    public static class CrossLocalNotifications
    {
        public static LocalNotificationsImplementation Current { get; } = new LocalNotificationsImplementation();
    }

    public class LocalNotificationsImplementation
    {
        public static int NotificationIconId { get; set; }

        /// <summary>
        /// Ignores id; in the plugin, a repeated id replaces the notification.
        /// </summary>
        public void Show(string title, string body, int id = 0)
        {
            DeviceHost.Report("notification: " + title + ": " + body);
        }
    }
}
