/*
 * Shows a splash screen while a startup task runs, copies each of its progress messages into
 * Status, and chooses where the app goes once the task ends. A faulted task shows an error message
 * chosen by network state and reveals a retry button. The retry button starts a fresh
 * initialisation and runs the same flow again. On success, pending notification parameters are
 * handled first; otherwise login state picks the user selection page or the landing page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using GarviRo.Helpers;
using GarviRo.CommonUtilities;
using Plugin.FirebasePushNotification;
using System.Linq;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashScreenPage : ContentPage
    {
        /// <summary>
        /// Backing field for Status; the setter raises a property change so any binding to Status
        /// refreshes with each new message.
        /// </summary>
        private string _status;
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged();
            }
        }

        readonly IDictionary<string, string> _notificationParamaters;

        public SplashScreenPage((Task, Progress<string>) taskWithProgress, IDictionary<string, string> notificationParamaters)
        {
            InitializeComponent();
            _notificationParamaters = notificationParamaters;
            SetUpTask(taskWithProgress);
        }

        void SetUpTask((Task, Progress<string>) taskWithProgress)
        {
            Status = "Checking any changes in assets....";
            Indicator.IsRunning = true;
            // Each progress report replaces the status text, and the handler stays attached for
            // the life of this Progress object.
            taskWithProgress.Item2.ProgressChanged += (s, e) =>
            {
                Status = e;
            };
            // This continuation runs on both success and failure, so the fault check must come
            // first; page changes are posted to the main thread because the continuation may run
            // on another thread.
            taskWithProgress.Item1.ContinueWith((t) =>
            {
                try
                {
                    if (t.IsFaulted)
                    {
                        // When the network is up, the failure is treated as unexpected and gets
                        // the custom error; without a network, the no-network message is shown
                        // instead.
                        string errorMessage = InternetConnectivity.IsNetworkConnected ? CommonData.commonData.CustomError : CommonData.commonData.NoNetworkMessage;
                        ShowError(errorMessage, t.Exception);
                        return;
                    }

                    // The null-conditional count sends a null or empty dictionary on to the normal
                    // login-based routing.
                    if (_notificationParamaters?.Count > 0)
                    {
                        CommonData.Logger.Write($"_notificationParamaters==null  {_notificationParamaters == null}" + "_notificationParamaters " + string.Join(Environment.NewLine, _notificationParamaters.Select(x => x.Key + "= " + x.Value)));
                        NotificationHandler.SetPageForNotificationWhenAppIsClosed(_notificationParamaters);
                    }
                    else
                    {
                        if (!LoginHelper.IsUserLoggedIn)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Application.Current.MainPage = new UserSelectionPage();
                            });
                        }
                        else
                        {
                            // Only a faulted landing-page task reaches this handler; a successful
                            // one needs nothing more here.
                            DrawerPage.SetMainPageAsLandingPage(false).ContinueWith(l =>
                            {
                                ShowError(InternetConnectivity.IsNetworkConnected ? CommonData.commonData.CustomError : CommonData.commonData.NoNetworkMessage, l.Exception);
                            }, TaskContinuationOptions.OnlyOnFaulted);
                        }
                    }
                }
                catch (Exception ee)
                {
                    AppCenterMethods.TrackError(ee);
                }
            });
        }

        void RetryButton_Clicked(object sender, EventArgs e)
        {
            // The button is hidden first so it cannot be tapped again until ShowError reveals it
            // after another failure.
            RetryButton.IsVisible = false;
            var pro = new Progress<string>();
            var retryTask = GeneralMethods.Init(pro);
            SetUpTask((retryTask, pro));
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            LogHelper.OpenLogs();
        }

        /// <summary>
        /// Posts the UI changes to the main thread and records the exception straight away, without
        /// waiting for the UI update.
        /// </summary>
        void ShowError(string errorMessage, Exception ee)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Status = errorMessage;
                RetryButton.IsVisible = true;
                Indicator.IsRunning = false;
            });
            AppCenterMethods.TrackError(ee);
        }
    }
}
