// The phone: starts the Android head as its launcher would, shows the screen as text and takes the
// user's commands, one per line, from standard input (so a run can be scripted from a file).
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
        const string Usage = "usage: Device [--data DIR] [--set KEY=VALUE]...";

        static int Main(string[] args)
        {
            var settings = new List<string>();
            for (var i = 0; i < args.Length; i++)
            {
                if (i + 1 >= args.Length)
                    return Fail(Usage);
                if (args[i] == "--data")
                {
                    DeviceHost.DataFolder = Path.GetFullPath(args[++i]);
                }
                else if (args[i] == "--set")
                {
                    if (args[++i].IndexOf('=') <= 0)
                        return Fail(Usage);
                    settings.Add(args[i]);
                }
                else
                {
                    return Fail(Usage);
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

        static int Fail(string message)
        {
            Console.Error.WriteLine(message);
            return 2;
        }
    }
}
