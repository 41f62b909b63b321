/*
 * Starts the Android app: MainActivity sets up Xamarin.Forms, image caching, popups, permissions
 * and push handling, then builds App from the launch intent's extras, falling back to the intent
 * kept by SplashActivity. A download-complete receiver is registered while the activity is in the
 * foreground. MainApplication runs first and configures the Firebase push manager and notification
 * handler.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Firebase.Messaging;
using Plugin.Permissions;
using Plugin.FirebasePushNotification;
using Xamarin.Forms.Platform.Android;
using d = System.Diagnostics.Debug;
using FFImageLoading.Forms.Platform;
using FFImageLoading.Config;
using Xamarin.Forms;
using Rg.Plugins.Popup;
using FFImageLoading;
using Android.Graphics;
using Xamarin.Essentials;
using Microsoft.AppCenter.Distribute;
using GarviRo.Helpers;

namespace GarviRo.Droid
{
    [Activity(Label = "GALRALIN India", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Created in Inint and registered only between OnResume and OnPause.
        /// </summary>
        MyDownloadReceiver receiver;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(savedInstanceState);

            // Flags must be set before Forms.Init for the experimental CollectionView to be
            // enabled.
            Xamarin.Forms.Forms.SetFlags(new string[] { "CollectionView_Experimental" });
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Xamarin.Forms.FormsMaterial.Init(this, savedInstanceState);
            Inint(savedInstanceState);
            Refractored.XamForms.PullToRefresh.Droid.PullToRefreshLayoutRenderer.Init();

            App app = null;
            try
            {
                // When this intent carries no extras, the one stored by SplashActivity is used
                // instead, which may also be null.
                Intent = Intent?.Extras == null ? SplashActivity.intent : Intent;
                if (Intent?.Extras != null)
                {
                    Bundle bundle = Intent.Extras;
                    // Each extra is turned into a string, giving App a key-to-value map; for
                    // example an extra "id" holding the integer 5 arrives as "5".
                    app = new App(bundle.KeySet().ToDictionary(key => key, key => bundle.Get(key).ToString()));
                }
                else
                {
                    app = new App(null);
                }
            }
            catch (Exception ee)
            {
                // If reading the extras fails, app stays null and the finally block still loads an
                // App without data.
                ee.TrackError("MainActivity.OnCreate");
            }
            finally
            {
                try
                {
                    LoadApplication(app ?? new App(null));
                }
                catch (Exception eee)
                {
                    eee.TrackError("MainActivity.OnCreate-Finally");
                }
                // Cleared so later launches and OnNewIntent do not reuse the stored intent.
                SplashActivity.intent = null;
            }            
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // A new intent without extras falls back to SplashActivity's stored intent, as in
            // OnCreate, before the push plugin inspects it for notification data.
            intent = intent?.Extras == null ? SplashActivity.intent : intent;
            FirebasePushNotificationManager.ProcessIntent(this, intent, true);
        }

        void Inint(Bundle bundle)
        {
            CachedImageRenderer.Init(true);
            var config = new Configuration
            {
                VerboseLogging = false,
                VerbosePerformanceLogging = false,
                VerboseMemoryCacheLogging = false,
                VerboseLoadingCancelledLogging = false,
            };
            Popup.Init(this, bundle);
            ImageService.Instance.Initialize(config);
            // Lets the push plugin handle a notification tap that started this activity.
            FirebasePushNotificationManager.ProcessIntent(this, Intent, true);
            Xamarin.Essentials.Platform.Init(this, bundle);
            receiver = new MyDownloadReceiver();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (receiver != null)
            {
                // Listens for DownloadManager completion broadcasts only while the activity is in
                // the foreground.
                RegisterReceiver(receiver, new IntentFilter(DownloadManager.ActionDownloadComplete));
            }
        }

        protected override void OnPause()
        {
            try
            {
                if (receiver != null)
                {
                    // UnregisterReceiver throws if the receiver is not registered; the error is
                    // ignored so base.OnPause always runs.
                    UnregisterReceiver(receiver);
                }
            }
            catch
            {
            }
            finally
            {
                base.OnPause();
            }
        }

        public override void OnBackPressed()
        {
            // Gives open popups the first chance to handle Back; base.OnBackPressed is the
            // fallback when none does.
            Popup.SendBackPressed(base.OnBackPressed);
        }
    }

    [Application]
    public class MainApplication : Android.App.Application
    {
        public MainApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transer) : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this);

            // Notification channels exist only from Android 8.0, so the default channel is named
            // only there.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                FirebasePushNotificationManager.DefaultNotificationChannelId = "FirebasePushNotificationChannel";
                FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
            }

            FirebasePushNotificationManager.IconResource = Resource.Drawable.icon;
            FirebasePushNotificationManager.Color = Xamarin.Forms.Color.FromHex("#0080ff").ToAndroid();
            FirebasePushNotificationManager.NotificationActivityFlags = ActivityFlags.SingleTop;
            FirebasePushNotificationManager.Initialize(this, false, true);
            NotificationHandler.Init();
        }
    }    
}
