/*
 * Subscribes or unsubscribes by topic, depending on the flag passed.
 */
namespace GarviRo.Interfaces
{
    public interface ISubscribeNotification
    {
        void ManageSubscribe(string topic, bool IsSubsribe);
    }
}
