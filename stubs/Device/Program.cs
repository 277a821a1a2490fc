// The phone: starts the Android head as its launcher would and takes the user's commands, one per line, from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using Firebase.JobDispatcher;
using Plugin.Settings;
using Xamarin.Forms.Internals;

namespace Solmedex.Device
{
    static class Program
    {
        static int Main(string[] args)
        {
            // The settings are written once all options are read: --data, wherever it is, says where their file is.
            var settings = new List<string>();
            for (var i = 0; i < args.Length; i += 2)
            {
                if (i + 1 < args.Length && args[i] == "--data")
                    DeviceHost.DataFolder = Path.GetFullPath(args[i + 1]);
                else if (i + 1 < args.Length && args[i] == "--set" && args[i + 1].IndexOf('=') > 0)
                    settings.Add(args[i + 1]);
                else
                {
                    Console.Error.WriteLine("usage: Device [--data DIR] [--set KEY=VALUE]...");
                    return 2;
                }
            }
            foreach (var setting in settings)
            {
                var eq = setting.IndexOf('=');
                CrossSettings.Current.AddOrUpdateValue(setting.Substring(0, eq), setting.Substring(eq + 1));
            }

            Android.App.HomeScreen.Launch(typeof(Solmedex.Droid.MainActivity).Assembly);
            Console.Write(Phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "" || line.StartsWith("#"))
                    continue;
                if (line == "quit")
                    break;
                Console.WriteLine();
                Console.WriteLine("> " + line);
                // `jobs`: the phone runs the app's scheduled jobs now; what they report shows on a later screen.
                if (line == "jobs")
                {
                    FirebaseJobDispatcher.RunJobsNow();
                    line = "show";
                }
                Console.Write(Phone.Do(line));
            }
            return 0;
        }
    }
}
