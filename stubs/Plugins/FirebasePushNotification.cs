// Stand-in for Plugin.FirebasePushNotification: the cross-platform events and registration over the Firebase
// Cloud Messaging stand-in, and the Android part (manager, base messaging service that puts a message with a
// notification block in the phone's tray, intent processing for a tapped notification).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using Firebase.Messaging;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.FirebasePushNotification.Abstractions
{
    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) => Data = data;

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data) => Data = data;

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) => Token = token;

        public string Token { get; }
    }

    public interface IFirebasePushNotification
    {
        string Token { get; }

        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        Task RegisterForPushNotifications();

        void UnregisterForPushNotifications();

        void Subscribe(string topic);

        void Unsubscribe(string topic);

        void UnsubscribeAll();

        void ClearAllNotifications();
    }
}

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current => FirebasePushNotificationManager.Instance;
    }

    public class FirebasePushNotificationManager : IFirebasePushNotification
    {
        internal static readonly FirebasePushNotificationManager Instance = new FirebasePushNotificationManager();

        private FirebasePushNotificationManager()
        {
            CloudMessaging.TokenIssued += token => OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }

        /// <summary>
        /// The channel id, channel name, icon resource and colour are kept but never applied to the
        /// posted notification in this stub. Only NotificationActivityFlags reaches
        /// Phone.PostNotification.
        /// </summary>
        public static string DefaultNotificationChannelId { get; set; } = "FirebasePushNotificationChannel";

        public static string DefaultNotificationChannelName { get; set; } = "General";

        public static int IconResource { get; set; }

        public static Android.Graphics.Color? Color { get; set; }

        public static Android.Content.ActivityFlags? NotificationActivityFlags { get; set; }

        public string Token => CloudMessaging.Token;

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        /// <summary>
        /// Only the token is handled here: the context is unused and no notification channel is
        /// created. The plugin, when asked, creates its default channel on Android 8 and later.
        /// </summary>
        public static void Initialize(Android.Content.Context context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            if (resetToken)
                CloudMessaging.DeleteToken();
            if (autoRegistration)
                CloudMessaging.GetToken();
        }

        /// <summary>An activity started from a tapped notification: its extras are the notification's data.</summary>
        public static void ProcessIntent(Android.App.Activity activity, Android.Content.Intent intent, bool enableDelayedResponse = true)
        {
            // The activity and enableDelayedResponse are ignored, and every extra is read as a
            // string. The event is raised at once for any intent that has extras.
            var extras = intent?.Extras;
            if (extras == null || extras.IsEmpty)
                return;
            var data = extras.KeySet().ToDictionary(key => key, key => (object)extras.GetString(key));
            Instance.OnNotificationOpened?.Invoke(Instance, new FirebasePushNotificationResponseEventArgs(data));
        }

        public Task RegisterForPushNotifications() => Task.Run(() => CloudMessaging.GetToken());

        public void UnregisterForPushNotifications() => CloudMessaging.DeleteToken();

        public void Subscribe(string topic) => CloudMessaging.Subscribe(topic);

        public void Unsubscribe(string topic) => CloudMessaging.Unsubscribe(topic);

        public void UnsubscribeAll() => CloudMessaging.UnsubscribeAll();

        public void ClearAllNotifications() => Phone.ClearTray();

        internal void RaiseReceived(IDictionary<string, string> data) =>
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data.ToDictionary(p => p.Key, p => (object)p.Value)));
    }

    /// <summary>The plugin's messaging service: reports the message and shows its notification in the tray.</summary>
    public class PNFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            FirebasePushNotificationManager.Instance.RaiseReceived(message.Data);
            var notification = message.GetNotification();
            if (notification != null)
                Phone.PostNotification(notification.Title, notification.Body, message.Data,
                    FirebasePushNotificationManager.NotificationActivityFlags ?? default(Android.Content.ActivityFlags));
        }
    }
}
