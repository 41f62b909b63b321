using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;

namespace GarviRo.Droid
{
    /// <summary>
    /// The launcher. It keeps the intent it was started with (a tapped notification's data are its extras) for
    /// MainActivity, then hands over to MainActivity: a running SingleTop MainActivity gets OnNewIntent.
    /// </summary>
    [Activity(Label = "GALRALIN India", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : AppCompatActivity
    {
        public static Android.Content.Intent intent;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            intent = Intent;
            // Finished first, so MainActivity is the top running activity when it is started.
            Finish();
            StartActivity(typeof(MainActivity));
        }
    }
}
