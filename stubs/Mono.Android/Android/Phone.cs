// Stand-in for the phone itself (part of the Mono.Android stand-in): what a phone shows outside the
// app's pages (toasts, tray notifications, browser, dialer, mail, map, orientation, opened files), what its own
// UI would let the user choose (the file the next gallery/camera/file picker returns, the network, permission
// answers), and Android's system side: the app's process, the activity stack and its lifecycle, the tray,
// broadcasts and the shared storage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.StandIn
{
    /// <summary>A notification in the phone's tray.</summary>
    public sealed class TrayNotification
    {
        internal TrayNotification(string title, string body, IDictionary<string, string> data, ActivityFlags flags)
        {
            Title = title;
            Body = body;
            Data = new Dictionary<string, string>(data ?? new Dictionary<string, string>());
            Flags = flags;
        }

        public string Title { get; }
        public string Body { get; }
        /// <summary>The extras the launcher activity gets when the notification is tapped.</summary>
        public IReadOnlyDictionary<string, string> Data { get; }
        /// <summary>The flags of the intent a tap starts.</summary>
        public ActivityFlags Flags { get; }

        public override string ToString() => $"{Title}: {Body}";
    }

    public static class Phone
    {
        private static readonly object sync = new object();
        private static readonly List<string> shown = new List<string>();
        private static readonly List<TrayNotification> tray = new List<TrayNotification>();
        private static readonly List<(Context context, BroadcastReceiver receiver, IntentFilter filter)> receivers =
            new List<(Context, BroadcastReceiver, IntentFilter)>();
        private static readonly HashSet<string> granted = new HashSet<string>();
        private static readonly List<Activity> activities = new List<Activity>();
        private static Assembly installed;
        private static Application application;
        private static int depth;
        private static bool stackChanged;
        private static bool networkOn = true;

        /// <summary>Raised with (kind, text) whenever the phone shows something outside the app's pages.</summary>
        public static event Action<string, string> Showed;

        /// <summary>Raised when the network is switched on (true) or off (false).</summary>
        public static event Action<bool> NetworkChanged;

        /// <summary>Everything shown so far, as "[kind] text".</summary>
        public static IReadOnlyList<string> Shown
        {
            get { lock (sync) return shown.ToArray(); }
        }

        /// <summary>The address (ending with /) of the Server stand-in that the phone's services (the push sender) talk to.</summary>
        public static string ServerUrl { get; set; }

        /// <summary>The popup pages shown over the app, bottom first (the popup package keeps its stack here).</summary>
        public static readonly List<Xamarin.Forms.Page> Popups = new List<Xamarin.Forms.Page>();

        /// <summary>
        /// Puts a notification in the tray. Tapping it (OpenNotification) starts the app's launcher activity with
        /// <paramref name="data"/> as the intent's extras, as Android does for a notification's pending intent.
        /// </summary>
        public static void PostNotification(string title, string body, IDictionary<string, string> data) =>
            PostNotification(title, body, data, 0);

        /// <summary>As PostNotification(title, body, data); a tap starts the launcher activity with these intent flags.</summary>
        public static void PostNotification(string title, string body, IDictionary<string, string> data, ActivityFlags flags)
        {
            var notification = new TrayNotification(title, body, data, flags);
            lock (sync)
                tray.Add(notification);
            Show("notification", notification.ToString());
        }

        /// <summary>The notifications in the tray, oldest first.</summary>
        public static IReadOnlyList<TrayNotification> Tray
        {
            get { lock (sync) return tray.ToArray(); }
        }

        /// <summary>
        /// The user taps the tray's notification at <paramref name="index"/>: it leaves the tray and the app's launcher
        /// activity starts with its data as extras and its flags (the app's process starts first when it is not running).
        /// </summary>
        public static void OpenNotification(int index)
        {
            TrayNotification notification;
            lock (sync)
            {
                notification = tray[index];
                tray.RemoveAt(index);
            }
            var intent = LauncherIntent().AddFlags(notification.Flags);
            foreach (var pair in notification.Data)
                intent.PutExtra(pair.Key, pair.Value);
            StartActivity(intent);
        }

        /// <summary>Removes every notification of the app from the tray.</summary>
        public static void ClearTray()
        {
            lock (sync)
                tray.Clear();
        }

        /// <summary>The phone's shared storage (Android's external storage: Download, ...). Set it before the app starts.</summary>
        public static string DataFolder { get; set; } =
            Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "GarviRo.Phone");

        /// <summary>The phone's Android id: 16 hex digits, made once and kept in DataFolder.</summary>
        public static string AndroidId
        {
            get
            {
                lock (sync)
                {
                    var file = Path.Combine(DataFolder, "android_id");
                    if (File.Exists(file))
                        return File.ReadAllText(file).Trim();
                    var id = Guid.NewGuid().ToString("N").Substring(0, 16);
                    Directory.CreateDirectory(DataFolder);
                    File.WriteAllText(file, id);
                    return id;
                }
            }
        }

        /// <summary>The user's answer to the app's permission prompts: true allows, false denies.</summary>
        public static bool GrantPermissions { get; set; } = true;

        /// <summary>Installs the app: the assembly whose [Application] class and MainLauncher activity the phone starts.</summary>
        public static void Install(Assembly head) => installed = head;

        /// <summary>
        /// The user taps the app's icon: a cold start creates the app's [Application] class (ctor (IntPtr,
        /// JniHandleOwnership)), calls OnCreate, then starts the MainLauncher activity; a running app comes to the front.
        /// </summary>
        public static void Launch(Assembly head)
        {
            Install(head);
            Run(() =>
            {
                if (CurrentActivity == null)
                    StartActivity(LauncherIntent());
                else
                    stackChanged = true;
            });
        }

        /// <summary>The activity on top of the app's task (null when the app shows no activity).</summary>
        public static Activity CurrentActivity
        {
            get { lock (sync) return activities.LastOrDefault(); }
        }

        /// <summary>
        /// Starts the activity the intent names: creates it and calls OnCreate(null), then OnResume; a SingleTop activity
        /// (launch mode or intent flag) already on top gets OnNewIntent instead. The activity below is paused first.
        /// An intent with no activity class (ACTION_VIEW of a file or URL) opens in another app: Show("open", uri).
        /// </summary>
        public static void StartActivity(Intent intent)
        {
            if (intent.Component == null)
            {
                if (intent.Action != Intent.ActionView)
                    throw new InvalidOperationException($"No activity found to handle the intent {intent.Action}.");
                Show("open", intent.Data?.ToString());
                return;
            }
            Run(() =>
            {
                if (installed == null)
                    installed = intent.Component.Assembly;
                StartProcess();
                var attribute = intent.Component.GetCustomAttribute<ActivityAttribute>();
                var top = CurrentActivity;
                top?.PerformPause();
                stackChanged = true;
                if (top != null && top.GetType() == intent.Component
                    && ((intent.Flags & ActivityFlags.SingleTop) != 0 || attribute?.LaunchMode == LaunchMode.SingleTop))
                {
                    top.PerformNewIntent(intent);
                    return;
                }
                var activity = (Activity)Activator.CreateInstance(intent.Component, true);
                activity.Intent = intent;
                lock (sync)
                    activities.Add(activity);
                activity.PerformCreate(null, attribute?.ScreenOrientation ?? ScreenOrientation.Unspecified);
                if (activity.IsFinishing)
                    activity.PerformDestroy();
            });
        }

        /// <summary>The Back key: the top activity's OnBackPressed.</summary>
        public static void Back() => Run(() => CurrentActivity?.OnBackPressed());

        /// <summary>The screen goes off or the user leaves the app: the top activity's OnPause.</summary>
        public static void Sleep() => CurrentActivity?.PerformPause();

        /// <summary>The user comes back to the app: the top activity's OnResume.</summary>
        public static void Resume() => CurrentActivity?.PerformResume();

        internal static void Finished(Activity activity) => Run(() =>
        {
            activity.PerformPause();
            lock (sync)
                if (activities.Remove(activity))
                    stackChanged = true;
            if (!activity.IsCreating)
                activity.PerformDestroy();
        });

        internal static void FinishAll() => Run(() =>
        {
            Activity[] all;
            lock (sync)
                all = activities.ToArray();
            foreach (var activity in all.Reverse())
                activity.Finish();
        });

        internal static void RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (sync)
                receivers.Add((context, receiver, filter));
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (sync)
                if (receivers.RemoveAll(registration => registration.receiver == receiver) == 0)
                    throw new ArgumentException($"Receiver not registered: {receiver}");
        }

        /// <summary>Delivers the intent on the UI thread to each registration whose filter has its action and that is still registered then.</summary>
        internal static void SendBroadcast(Intent intent)
        {
            List<(Context context, BroadcastReceiver receiver, IntentFilter filter)> matching;
            lock (sync)
                matching = receivers.Where(registration => registration.filter.HasAction(intent.Action)).ToList();
            foreach (var registration in matching)
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    bool registered;
                    lock (sync)
                        registered = receivers.Contains(registration);
                    if (registered)
                        registration.receiver.OnReceive(registration.context, intent);
                });
        }

        /// <summary>True when the user granted the permission to the app (the phone keeps it while it runs).</summary>
        public static bool HasPermission(string permission)
        {
            lock (sync)
                return granted.Contains(permission);
        }

        /// <summary>The phone's permission dialog: its user answers with GrantPermissions.</summary>
        public static Permission AskPermission(string permission)
        {
            var allow = GrantPermissions;
            if (allow)
                lock (sync)
                    granted.Add(permission);
            Show("permission", $"{permission}: {(allow ? "allowed" : "denied")}");
            return allow ? Permission.Granted : Permission.Denied;
        }

        /// <summary>The permission prompt for the permissions not yet granted; the results reach the activity on the UI thread.</summary>
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = permissions.Select(permission => HasPermission(permission) ? Permission.Granted : AskPermission(permission)).ToArray();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }

        /// <summary>Runs a change of the activity stack; when the outermost one ends, the top activity is resumed (or the home screen shows).</summary>
        private static void Run(Action action)
        {
            depth++;
            try
            {
                action();
            }
            finally
            {
                depth--;
            }
            if (depth > 0 || !stackChanged)
                return;
            stackChanged = false;
            var top = CurrentActivity;
            if (top != null)
                top.PerformResume();
            else
                Show("home", "the app is closed");
        }

        private static void StartProcess()
        {
            if (application != null)
                return;
            var type = installed.GetTypes().FirstOrDefault(t => t.IsSubclassOf(typeof(Application)) && t.IsDefined(typeof(ApplicationAttribute), false));
            application = type == null
                ? new Application()
                : (Application)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }, null);
            Application.Context = application;
            application.OnCreate();
        }

        private static Intent LauncherIntent()
        {
            if (installed == null)
                throw new InvalidOperationException("No app is installed on the phone (Phone.Install or Phone.Launch).");
            var launcher = installed.GetTypes().First(t => t.IsSubclassOf(typeof(Activity)) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            return new Intent(Intent.ActionMain) { Component = launcher };
        }

        /// <summary>What the next gallery, camera or file picker returns; null means the user cancels.</summary>
        public static string NextFile { get; set; }

        public static bool NetworkOn
        {
            get => networkOn;
            set
            {
                if (networkOn == value)
                    return;
                networkOn = value;
                NetworkChanged?.Invoke(value);
            }
        }

        public static void Show(string kind, string text)
        {
            lock (sync)
                shown.Add($"[{kind}] {text}");
            Showed?.Invoke(kind, text);
        }

        /// <summary>The file the user picked for this picker, once: the next picker asks again.</summary>
        public static string TakeNextFile()
        {
            lock (sync)
            {
                var file = NextFile;
                NextFile = null;
                return file;
            }
        }
    }
}
