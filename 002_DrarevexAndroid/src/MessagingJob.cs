/*
 * A background job that polls the API for the user's newest message ID and shows a local
 * notification when it is newer than the stored one. OnStartJob hands the work to a task and
 * returns at once, and the job is closed with JobFinished once that task ends.
 */
using Firebase.JobDispatcher;
using Solmedex.Helpers;
using Solmedex.Services;
using System;
using System.Threading.Tasks;

namespace Solmedex.Droid
{
    [Android.App.Service(Name = "com.solmedexims.MessagingJob")]
    [Android.App.IntentFilter(new[] { "com.firebase.jobdispatcher.ACTION_EXECUTE" })]
    public class MessagingJob : JobService
    {
        internal static readonly string TAG = "SOLMEDEXJOB_TAG";

        public override bool OnStartJob(IJobParameters jobParameters)
        {

            Task.Run(async () =>

             {
                 try
                 {
                     var u = new ApiUsers();
                     long lastmsgdev = await u.SelectLastMessageIDAsync(Settings.User_ID, Settings.Company_ID, "0", Settings.AccessToken);
                     long lastmsglocal = long.Parse(Settings.LastMessageID);
                     // With 15 on the server and 12 stored, the code stores "15" and notifies, and
                     // on an equal or lower ID it does nothing.
                     if (lastmsgdev > lastmsglocal)
                     {
                         Settings.LastMessageID = lastmsgdev.ToString();
                         Plugin.LocalNotifications.LocalNotificationsImplementation.NotificationIconId = 2131165560;
                         Plugin.LocalNotifications.CrossLocalNotifications.Current.Show("نمونه", "شما پیام جدید دارید");
                     }
                 }
                 catch (Exception)
                 {
                 }
             }).ContinueWith(t =>
             {
                 // False means the job is not rescheduled, whatever the outcome.
                 JobFinished(jobParameters, false);
             });
            // True tells the dispatcher that work is still running after this method returns.
            return true;
        }

        public override bool OnStopJob(IJobParameters jobParameters)
        {
            return true;
        }
    }
}
