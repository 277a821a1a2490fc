// Stand-in for Firebase.JobDispatcher (Xamarin binding): scheduled jobs run their JobService each time their window opens.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;

namespace Firebase.JobDispatcher
{
    public interface IJobParameters
    {
    }

    public abstract class JobService : Android.App.Service
    {
        public abstract bool OnStartJob(IJobParameters jobParameters);

        public abstract bool OnStopJob(IJobParameters jobParameters);

        public void JobFinished(IJobParameters jobParameters, bool needsReschedule)
        {
            ((Job)jobParameters).Finished(needsReschedule);
        }
    }

    public class JobTrigger
    {
        internal int WindowStart;
    }

    public static class Trigger
    {
        // The job may run between windowStart and windowEnd seconds from now (from its last run when
        // recurring); this phone runs it as soon as the window opens.
        public static JobTrigger ExecutionWindow(int windowStart, int windowEnd) => new JobTrigger { WindowStart = windowStart };
    }

    public class Job : IJobParameters
    {
        internal string Tag;
        internal Type Service;
        internal bool Recurring;
        internal JobTrigger Trigger;
        internal Timer Timer;
        internal int Running;

        internal void Run()
        {
            if (Interlocked.Exchange(ref Running, 1) == 1)
                return;
            try
            {
                var service = (JobService)Activator.CreateInstance(Service);
                if (!service.OnStartJob(this))
                    Finished(false);
            }
            catch (Exception ex)
            {
                Xamarin.Forms.Internals.DeviceHost.Report("crash: " + ex.GetType().Name + ": " + ex.Message);
                Finished(false);
            }
        }

        internal void Finished(bool needsReschedule)
        {
            Running = 0;
            if (!Recurring && !needsReschedule)
                FirebaseJobDispatcher.Remove(this);
        }

        public class Builder
        {
            readonly Job job = new Job();

            public Builder SetService<T>(string tag) where T : JobService
            {
                job.Service = typeof(T);
                job.Tag = tag;
                return this;
            }

            public Builder SetRecurring(bool recurring)
            {
                job.Recurring = recurring;
                return this;
            }

            public Builder SetTrigger(JobTrigger trigger)
            {
                job.Trigger = trigger;
                return this;
            }

            public Job Build() => job;
        }
    }

    public class FirebaseJobDispatcher
    {
        public const int ScheduleResultSuccess = 0;

        static readonly Dictionary<string, Job> jobs = new Dictionary<string, Job>();

        // Off: scheduled jobs run only when RunJobsNow is called (tests that want no background work).
        public static bool BackgroundRuns = true;

        public Job.Builder NewJobBuilder() => new Job.Builder();

        // A job whose tag is already scheduled stays as it is (the app schedules again at each start).
        public int Schedule(Job job)
        {
            lock (jobs)
            {
                if (jobs.ContainsKey(job.Tag))
                    return ScheduleResultSuccess;
                jobs[job.Tag] = job;
                var due = TimeSpan.FromSeconds(job.Trigger.WindowStart);
                var period = TimeSpan.FromSeconds(Math.Max(1, job.Trigger.WindowStart));
                job.Timer = new Timer(_ => { if (BackgroundRuns) job.Run(); }, null, due, job.Recurring ? period : Timeout.InfiniteTimeSpan);
            }
            return ScheduleResultSuccess;
        }

        // Runs every scheduled job now on the calling thread (as `adb shell cmd jobscheduler run` does);
        // the work a job hands to a background task goes on after this returns.
        public static void RunJobsNow()
        {
            List<Job> due;
            lock (jobs)
                due = jobs.Values.ToList();
            due.ForEach(job => job.Run());
        }

        internal static void Remove(Job job)
        {
            lock (jobs)
            {
                if (jobs.TryGetValue(job.Tag, out var current) && current == job)
                    jobs.Remove(job.Tag);
                job.Timer?.Dispose();
            }
        }
    }

    public static class ContextExtensions
    {
        public static FirebaseJobDispatcher CreateJobDispatcher(this Context context) => new FirebaseJobDispatcher();
    }
}
