/*
 * Static helpers that show alerts and action sheets on the application's current main page. The
 * FromTask variants queue the dialog onto the main thread, so background code can call them.
 */
using GarviRo.Models;
using System;
using Xamarin.Forms;

namespace GarviRo.Helpers
{
    public static class AlertMessages
    {
        public static void ShowAlert(string message)
        {
            Application.Current.MainPage.DisplayAlert("", message, "OK");
        }

        public static void ShowAlertFromTask(string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ShowAlert(message);
            });
        }

        public static void ShowAlertWithOptionFromTask(string title = "", string message = "", string OkMsg = "", string CancelMsg = "", Action OnOkAction = null)
        {

            Device.BeginInvokeOnMainThread(() =>
            {
                var task = Application.Current.MainPage.DisplayAlert(title, message, OkMsg, CancelMsg);
                // DisplayAlert's task yields true when the OK button is pressed. The continuation
                // is not sent back to the main thread, so OnOkAction runs on whatever thread
                // ContinueWith schedules it on.
                if (OnOkAction != null)
                    task.ContinueWith(t =>
                    {
                        if (t.Result)
                        {
                            OnOkAction.Invoke();
                        }
                    });
            });
        }

        /// <summary>
        /// The returned task yields the text of the button the user chose.
        /// </summary>
        public static System.Threading.Tasks.Task<string> ShowNativeAlertWithOption(string title = "", params string[] buttons)
        {

            // Passing null as the destroy button leaves the sheet with only Cancel and the given
            // buttons.
            return Application.Current.MainPage.DisplayActionSheet(title, "Cancel", null, buttons);

        }
    }
}
