/*
 * Routes each incoming Firebase message: chat messages accepted by the validator stop here,
 * messages carrying a notification part go to the plugin's default handling, and data-only
 * messages go to the app's own handler.
 */
using Android.App;
using Firebase.Messaging;
using Plugin.FirebasePushNotification;
using GarviRo.Helpers;

namespace GarviRo.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    class FirebaseMessagingService : PNFirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            var notification = message.GetNotification();
            var GroupId = GeneralMethods.GetValue(message.Data, "GroupId");
            var JsonMainBody = GeneralMethods.GetValue(message.Data, "JsonMainBody");
            if (!GeneralMethods.ChatNotificationValidator(GroupId, JsonMainBody))
            {
                if (notification != null)
                {
                    base.OnMessageReceived(message);
                }
                else
                {
                    // Data-only messages are passed on as their raw key/value map.
                    NotificationHandler.NotitiificationRecived(message.Data);
                }
            }
        }
    }
}
