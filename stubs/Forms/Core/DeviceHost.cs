// Stand-in only (no such type in Xamarin.Forms): the platform side that the real phone would be.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Internals
{
    // Something the app waits on the user for: an alert (Kind "alert"), a photo or a file pick ("photo", "file").
    public class Prompt
    {
        public string Kind = "alert";
        public string Title;
        public string Message;
        public List<string> Buttons = new List<string>();
        public readonly TaskCompletionSource<string> Answer =
            new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
    }

    // The device console (stubs/Device) and the tests answer here what the app asks of the user, and read
    // what the app shows outside its pages (toasts, notifications, links, downloads).
    public static class DeviceHost
    {
        // The app's data folder on the phone: settings file, downloads, taken photos.
        public static string DataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "solmedex-device");

        public static string DownloadFolder => System.IO.Path.Combine(DataFolder, "Download");

        // The location the phone reports (set by the device's `location` command).
        public static double? Latitude;
        public static double? Longitude;

        // Raised when the device's location is set.
        public static event Action LocationChanged;

        public static void SetLocation(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            LocationChanged?.Invoke();
        }

        static readonly List<string> events = new List<string>();
        static readonly List<Prompt> prompts = new List<Prompt>();

        // Toasts, notifications, opened links, downloads, crashes: one line each, as they happen.
        public static void Report(string line)
        {
            lock (events)
                events.Add(line);
        }

        // The lines reported since the last call.
        public static List<string> TakeEvents()
        {
            lock (events)
            {
                var taken = events.ToList();
                events.Clear();
                return taken;
            }
        }

        public static List<Prompt> Prompts
        {
            get { lock (prompts) return prompts.ToList(); }
        }

        // Shows the prompt and waits for the user's answer (null when dismissed).
        public static Task<string> Ask(Prompt prompt)
        {
            lock (prompts)
                prompts.Add(prompt);
            return prompt.Answer.Task;
        }

        // Answers the oldest pending prompt of one of the given kinds (all kinds when none given).
        public static bool Answer(string text, params string[] kinds)
        {
            Prompt prompt;
            lock (prompts)
            {
                prompt = prompts.FirstOrDefault(p => kinds.Length == 0 || kinds.Contains(p.Kind));
                if (prompt == null)
                    return false;
                prompts.Remove(prompt);
            }
            prompt.Answer.TrySetResult(text);
            return true;
        }

        public static void Reset()
        {
            lock (prompts)
                prompts.Clear();
            lock (events)
                events.Clear();
            Latitude = Longitude = null;
        }
    }

    // The phone's one main (UI) thread: work posted here runs in order on the thread that pumps it.
    // Async void handlers tell it when they start and end, so it knows when the app has settled.
    public sealed class MainLoop : SynchronizationContext
    {
        public static readonly MainLoop Instance = new MainLoop();

        readonly BlockingCollection<(SendOrPostCallback callback, object state)> queue =
            new BlockingCollection<(SendOrPostCallback, object)>();
        int outstanding;

        // Work the app waits for off the main thread (HTTP requests, downloads): no settling while it runs.
        static int work;

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override void OperationStarted() => Interlocked.Increment(ref outstanding);

        public override void OperationCompleted() => Interlocked.Decrement(ref outstanding);

        public static void BeginWork() => Interlocked.Increment(ref work);

        public static void EndWork() => Interlocked.Decrement(ref work);

        // A fresh start: handlers of the previous app that still wait (for ever) are forgotten.
        public void Reset() => outstanding = 0;

        // Runs the action on the calling thread as the main thread, then pumps until the app has
        // settled: nothing queued and every running handler is waiting on the user, or 30 s are up.
        public void Run(Action action)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                Execute(_ => action(), null);
                var deadline = DateTime.UtcNow.AddSeconds(30);
                int quiet = 0;
                while (DateTime.UtcNow < deadline)
                {
                    if (queue.TryTake(out var item, 10))
                    {
                        quiet = 0;
                        Execute(item.callback, item.state);
                        continue;
                    }
                    // Settled when no request runs and every handler waits on the user (a prompt, or a popup
                    // the user can act on), or when nothing has happened for a while (a handler awaiting a
                    // page that was closed without answering waits for ever, as it would on the phone).
                    quiet = Volatile.Read(ref work) > 0 ? 0 : quiet + 1;
                    var waiting = Volatile.Read(ref outstanding) <= DeviceHost.Prompts.Count + PopupStack.WaitingOnUser;
                    if (Volatile.Read(ref work) == 0 && quiet >= (waiting ? 3 : 10))
                        break;
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        static void Execute(SendOrPostCallback callback, object state)
        {
            try
            {
                callback(state);
            }
            catch (Exception ex)
            {
                // On the phone an exception that escapes a handler ends the app; here it is reported.
                DeviceHost.Report("crash: " + ex.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
