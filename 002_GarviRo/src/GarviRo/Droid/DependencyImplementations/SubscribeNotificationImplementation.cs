/*
 * Android side of ISubscribeNotification, registered with DependencyService; the flag chooses
 * whether to subscribe to or unsubscribe from a Firebase push topic through the
 * FirebasePushNotification plugin.
 */
using GarviRo.Droid.DependencyImplementations;
using GarviRo.Interfaces;
using Plugin.FirebasePushNotification;

[assembly: Xamarin.Forms.Dependency(typeof(SubscribeNotificationImplementation))]
namespace GarviRo.Droid.DependencyImplementations
{
    public class SubscribeNotificationImplementation : ISubscribeNotification
    {
        public void ManageSubscribe(string topic, bool IsSubsribe)
        {
            if (IsSubsribe)
            {
                CrossFirebasePushNotification.Current.Subscribe(topic);
            }
            else
            {
                CrossFirebasePushNotification.Current.Unsubscribe(topic);
            }
        }
    }
}
