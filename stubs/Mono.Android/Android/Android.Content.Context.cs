// Stand-in for Android.Content.Context, Intent, IntentFilter, BroadcastReceiver and ContentResolver (part of the
// Mono.Android stand-in). Starting activities, broadcasts, system services and permissions go to the phone
// (Android.StandIn.Phone).
using System;
using Android.OS;
using Android.StandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string DownloadService = "download";

        public Context ApplicationContext => Android.App.Application.Context;

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public virtual void StartActivity(Intent intent) => Phone.StartActivity(intent);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        /// <summary>Registers the receiver for the broadcasts the filter matches, until UnregisterReceiver. Returns null (no sticky broadcast).</summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Phone.RegisterReceiver(this, receiver, filter);
            return null;
        }

        /// <summary>Removes every registration of the receiver; throws when it has none, as Android does.</summary>
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Phone.UnregisterReceiver(receiver);

        public virtual void SendBroadcast(Intent intent) => Phone.SendBroadcast(intent);

        /// <summary>
        /// Every name except "download" gives null here, while Android returns its matching system
        /// service.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == DownloadService ? Android.App.DownloadManager.Instance : null;

        public virtual Android.Content.PM.Permission CheckSelfPermission(string permission) =>
            Phone.HasPermission(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";

        public Intent()
        {
        }

        public Intent(string action) => Action = action;

        public Intent(Context packageContext, Type type) => Component = type;

        public string Action { get; set; }

        /// <summary>The activity or service class the intent names, if any.</summary>
        public Type Component { get; set; }

        public Bundle Extras { get; private set; }

        public ActivityFlags Flags { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            (Extras ?? (Extras = new Bundle())).PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, long value)
        {
            (Extras ?? (Extras = new Bundle())).PutLong(name, value);
            return this;
        }

        /// <summary>
        /// Each extra is copied through GetString, so a long extra such as a download id arrives as
        /// its text, and GetLongExtra then returns the default. Android keeps each value's type.
        /// </summary>
        public Intent PutExtras(Bundle extras)
        {
            if (extras != null)
                foreach (var key in extras.KeySet())
                    PutExtra(key, extras.GetString(key));
            return this;
        }

        public long GetLongExtra(string name, long defaultValue) => Extras?.GetLong(name, defaultValue) ?? defaultValue;

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action) => Action = action;

        internal string Action { get; }

        public bool HasAction(string action) => Action == action;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver()
        {
        }
    }
}
