// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a Forms
// application. LoadApplication hands the app to the phone's text screen; the activity lifecycle becomes the
// app's start, sleep and resume; the back key goes to Forms' back handling.
using Android.Content;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        private Application application;
        private bool started;
        private bool paused;
        private bool resumed;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new System.ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            (PhoneScreen.Current ?? PhoneScreen.Create(this)).Load(application, this);
            if (resumed)
                Start();
        }

        protected override void OnResume()
        {
            base.OnResume();
            resumed = true;
            if (application == null)
                return;
            if (!started)
                Start();
            else if (paused)
            {
                paused = false;
                application.SendResume();
            }
        }

        protected override void OnPause()
        {
            resumed = false;
            if (application != null && started && !paused)
            {
                paused = true;
                application.SendSleep();
            }
            base.OnPause();
        }

        protected override void OnNewIntent(Intent intent) => base.OnNewIntent(intent);

        /// <summary>Forms handles the key first (modal page, then the page's own back handling); otherwise Android's default.</summary>
        public override void OnBackPressed()
        {
            if (PhoneScreen.Current != null && PhoneScreen.Current.HandleBackPressed())
                return;
            base.OnBackPressed();
        }

        private void Start()
        {
            started = true;
            application.SendStart();
        }
    }
}
