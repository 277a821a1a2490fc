using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Plugin.Settings;
using SolmedexApi;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solmedex.Tests
{
    // Each test: the stand-in server on a free port with a fresh store, and the app started on a fresh
    // phone as the device starts it; the test then types the device's commands.
    public abstract class AppTest : IDisposable
    {
        protected readonly WebApplication Server;
        protected readonly Store Store;
        protected readonly string Url;
        /// <summary>
        /// A separate data folder per test, deleted in Dispose.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), "solmedex-test-" + Guid.NewGuid().ToString("N"));

        protected AppTest()
        {
            // A free port; the app takes "401" anywhere in an error message for an expired login, so not one that holds it.
            do
            {
                // Port 0 makes the system hand out a free port. The listener is stopped at once so
                // that the server can bind that port.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
            }
            while (Url.Contains("401"));
            // Server, phone and settings are shared statics, which is why the assembly turns off
            // parallel tests.
            Server = SolmedexServer.Build(Url);
            Server.StartAsync().GetAwaiter().GetResult();
            Store = Server.Services.GetRequiredService<Store>();

            // Reset before each test so that no screen or setting carries over from the previous
            // one.
            Phone.Reset();
            DeviceHost.DataFolder = data;
            Firebase.JobDispatcher.FirebaseJobDispatcher.BackgroundRuns = false;
        }

        // Writes the settings as the device's --set options do, then starts the launcher activity.
        protected string Start(params (string key, string value)[] settings)
        {
            // Written before the caller's settings, so a test may override either URL.
            CrossSettings.Current.AddOrUpdateValue("API_URL", Url);
            CrossSettings.Current.AddOrUpdateValue("Web_URL", Url);
            foreach (var (key, value) in settings)
                CrossSettings.Current.AddOrUpdateValue(key, value);
            Android.App.HomeScreen.Launch(typeof(Solmedex.Droid.MainActivity).Assembly);
            return Phone.Screen();
        }

        protected static string Do(string command) => Phone.Do(command);

        // The network drops: from now on every request of the app fails.
        protected void Offline() => Server.StopAsync().GetAwaiter().GetResult();

        // Opens item N of the side menu.
        protected static string Menu(int item)
        {
            Do("menu");
            return Do("item MenuItemsListView " + item);
        }

        // From the guest main page through Login; returns the screen after the login button.
        protected string Login(string nationalCode, string password)
        {
            Start();
            Menu(2);
            Do("type EntryNCode " + nationalCode);
            Do("type EntryPassword " + password);
            return Do("tap 3");
        }

        // Logs in, then opens side menu item N.
        protected string LoginMenu(string nationalCode, string password, int item)
        {
            Login(nationalCode, password);
            return Menu(item);
        }

        protected string StudentMenu(int item) => LoginMenu("0012345678", "1234", item);

        static readonly PersianCalendar Pc = new PersianCalendar();

        // A date as the app writes it (Persian, yyyy/MM/dd).
        protected static string Fa(DateTime d) => $"{Pc.GetYear(d)}/{Pc.GetMonth(d):00}/{Pc.GetDayOfMonth(d):00}";

        // Opens the date picker from the entry's row, picks the Persian date in its lists and confirms it into the entry.
        protected static string PickDate(string entry, string stack, DateTime day)
        {
            Do("tap " + stack);
            Assert.Contains("lblSelectedDate Label: " + Fa(day), PickDate(Pc.GetYear(day), Pc.GetMonth(day), Pc.GetDayOfMonth(day)));
            var screen = Do("tap 6");
            Assert.Contains(entry + " Entry (disabled): " + Fa(day), screen);
            return screen;
        }

        // Picks a Persian date in the open MyDatePicker: year, month and day as the lists number them.
        protected static string PickDate(int year, int month, int day)
        {
            // lstYear is numbered from 1, with item 1 being Persian year 1300; for example, 1403
            // is item 104. Months and days are picked by their own number.
            Do("item lstYear " + (year - 1299));
            Do("item lstMonth " + month);
            return Do("item lstDay " + day);
        }

        // A file in the phone's data folder, to be picked.
        protected static string NewFile(string name, string text)
        {
            Directory.CreateDirectory(DeviceHost.DataFolder);
            var path = Path.Combine(DeviceHost.DataFolder, name);
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            // The phone is reset before the server stops, so the app sends no requests to a
            // stopping server. The data folder is removed with everything inside it.
            Phone.Reset();
            Server.StopAsync().GetAwaiter().GetResult();
            Server.DisposeAsync().AsTask().GetAwaiter().GetResult();
            Directory.Delete(data, true);
        }
    }
}
