using System;
using Android.Widget;
using GarviRo.Helpers;
using GarviRo.Interfaces;

namespace GarviRo.Droid.DependencyImplementations
{
    public class AlertMessageImplementation : IAlertMessage
    {
        public void ShowAlert(string _message)
        {
            AlertMessages.ShowAlertFromTask(_message);
        }

        /// <summary>
        /// Shows the message with the action's button and Cancel; the action runs when the button is chosen.
        /// </summary>
        public void ShowAlertWithAction(string message, string actionText, Action action)
        {
            AlertMessages.ShowAlertWithOptionFromTask("", message, actionText, "Cancel", action);
        }

        public static void ShowToastMessage(string message)
        {
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Long).Show();
        }
    }
}
