/*
 * Launch activity that stores itself in Instance, starts Forms, loads App and schedules a
 * recurring background job that runs MessagingJob.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Firebase.JobDispatcher;

namespace Solmedex.Droid
{
    [Activity(Label = "Drarevex", Icon = "@drawable/icon", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set before LoadApplication, so the dependency services that use
            // MainActivity.Instance as their context find it once the app's pages appear.
            Instance = this;

            // Forms must be initialized before LoadApplication is called.
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());

            FirebaseJobDispatcher dispatcher = this.CreateJobDispatcher();
            // The job is identified by MessagingJob.TAG, repeats, and may run between 60 and 120
            // seconds after it is scheduled or after its last run.
            Job job = dispatcher.NewJobBuilder()
                .SetService<MessagingJob>(MessagingJob.TAG)
                .SetRecurring(true)
                .SetTrigger(Trigger.ExecutionWindow(60, 120))
                .Build();
            dispatcher.Schedule(job);
        }
    }
}
