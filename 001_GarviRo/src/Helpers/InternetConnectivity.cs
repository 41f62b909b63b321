/*
 * Shows a NoInternet popup while the device has no internet access and removes it when access
 * returns. Init applies the current state and subscribes to Connectivity changes, and
 * RetryInternet checks again on demand; all three paths go through ManageInternetPage.
 * IsMainPageInterntPage records whether the popup is up, so repeated offline reports push it once
 * and online reports pop only a popup pushed here.
 */
using GarviRo.Views.PopUpPages;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GarviRo.Helpers
{
    public static class InternetConnectivity
    {
        /// <summary>
        /// Only NetworkAccess.Internet counts; local or constrained access is treated as offline.
        /// </summary>
        public static bool IsNetworkConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;
        public static void Init()
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            ManageInternetPage(IsNetworkConnected);
        }
        static bool IsMainPageInterntPage = false;
        static void ManageInternetPage(bool IsConnected)
        {
            if (IsConnected)
            {
                PopInternetPage();
            }
            else
            {
                PushInternetPage();
            }
        }
        private static void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            ManageInternetPage(e.NetworkAccess == NetworkAccess.Internet);
        }
        public static void RetryInternet()
        {
            ManageInternetPage(IsNetworkConnected);
        }
        static void PushInternetPage()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // The flag is set before the push is awaited, so a second offline report
                    // queued in the meantime returns early; push failures go to TrackError.
                    if (IsMainPageInterntPage) return;
                    IsMainPageInterntPage = true;
                    await Application.Current.MainPage.Navigation.PushPopupAsync(new NoInternet());
                }
                catch (Exception ex)
                {
                    AppCenterMethods.TrackError(ex);
                }
            });
        }
        static void PopInternetPage()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Read and cleared on the main thread, after any push queued before it; a
                    // failed pop is ignored and the flag stays cleared.
                    if (!IsMainPageInterntPage) return;
                    IsMainPageInterntPage = false;
                    await Application.Current.MainPage.Navigation.PopPopupAsync();
                }
                catch (Exception)
                {
                }
            });
        }
    }

}
