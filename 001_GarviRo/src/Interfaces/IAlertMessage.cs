/*
 * Contract for showing an alert with a message.
 */
namespace GarviRo.Interfaces
{
    public interface IAlertMessage
    {
        void ShowAlert(string _message);
    }
}
