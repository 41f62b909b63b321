/*
 * Handles startup and login-related work: callbacks registered on LoginHelper.LoginDetailChanged,
 * posting the push token and device details to the server, caching a chat wallpaper link, applying
 * saved font sizes to app resources, and fetching and unzipping image assets. The static
 * constructor ties the notification subscription to login state before any member of the class is
 * used.
 */
using GarviRo.BusinessLogic;
using GarviRo.CommonUtilities;
using PagingList;
using Plugin.FirebasePushNotification;
using Refractored.XamForms.PullToRefresh;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static GarviRo.CommonUtilities.CommonData;
using System.Collections.Generic;
using GarviRo.Interfaces;
using GarviRo.Models;
using FFImageLoading.Forms;

namespace GarviRo.Helpers
{
    public class GeneralAPIs
    {
        private static readonly Dictionary<string, Action> ActionToRunOnLoginOrAppStart = new Dictionary<string, Action>();
        static GeneralAPIs()
        {
            LoginHelper.LoginDetailChanged += delegate (UserDetails loginDetails)
            {
                var isLoggedIn = loginDetails != null;
                // Passes true when the new details are non-null and false on logout, so the
                // subscription follows each login change.
                DependencyService.Get<ISubscribeNotification>()?.ManageSubscribe("loogedIn", isLoggedIn);
            };
        }

        public enum ActionType
        {
            RunOnetime,
            RunOnlyAfterUserLoggedIn,
            Run,
            RunOnLoginChanged,
        }

        /// <summary>
        /// Run fires now if a user is logged in and again on every later login. RunOnetime fires
        /// only now, and only when a user is logged in. RunOnlyAfterUserLoggedIn waits for later
        /// logins. RunOnLoginChanged fires on every change, logout included. Each call adds a
        /// handler that stays subscribed.
        /// </summary>
        public static void FuntionToCallWhenUserLoggedIn(Action action, ActionType actionType = ActionType.Run)
        {
            if (action == null)
                return;

            if (actionType == ActionType.RunOnLoginChanged)
            {
                LoginHelper.LoginDetailChanged += _ =>
                {
                    action();
                };
                return;
            }

            if (LoginHelper.IsUserLoggedIn)
            {
                if (actionType == ActionType.Run || actionType == ActionType.RunOnetime)
                    action();
            }

            if (actionType == ActionType.Run || actionType == ActionType.RunOnlyAfterUserLoggedIn)
            {
                LoginHelper.LoginDetailChanged += loginDetails =>
                {
                    if (loginDetails != null)
                        action();
                };
            }
        }

        public void FireBaseTokenRegistration(string Token)
        {
            string UUID = GeneralMethods.GetDeviceId();
            
                // Android devices report "Android"; every other platform reports "IOS".
                NewClient.PostDataAsync<object, object>(sender: new { DevicePlatform = Device.RuntimePlatform == Device.Android ? "Android" : "IOS", Token = Token, Uuid = UUID }, Url: "PushNotification/Register");
        }

        public void InsertDeviceDetail()
        {
            BusinessLogic.ApiCalls.InsertDeviceDetails(new DeviceDetailHelper().DeviceDetail());
        }

        public void GetDefaultImage()
        {
            if (string.IsNullOrEmpty(Settings.BackgroundImage))
            {
                // Blocks on Result until the server replies. A reply that is not an absolute URI
                // is stored as null, so the setting stays empty and the next call fetches it
                // again.
                string strUri = NewClient.GetDataAsync<string>("Chat/GetWallpaperChat").Result;
                if (Uri.TryCreate(strUri, UriKind.Absolute, out _))
                {
                    Settings.BackgroundImage = strUri;
                }
                else
                {
                    Settings.BackgroundImage = null;
                }

            }
        }
        public void SetDefaultFontSize()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Settings that do not parse as a double fall back to 14.0; for example an empty
                // value gives 14.0 and "16" gives 16.
                Application.Current.Resources["DynamicChatFont"] = double.TryParse(Settings.FontSizeForMessage, out double fontSizeMessage) ? fontSizeMessage : 14.0;

                Application.Current.Resources["DynamicTimeFont"] = double.TryParse(Settings.FontSizeForTime, out double fontSizeTime) ? fontSizeTime : 14.0;
            });
        }


        internal static Task<Models.Images> ChangedAssestDateTimeWithLink(double Density)
        {
            return NewClient.GetDataAsync<Models.Images>($"Common/GetImages?Density={Density}");
        }

        internal static Task DownloadFileAsync(string link, IProgress<string> progressReport, Action<bool> OnCompetionAction)
        {
            // The stream factory blocks on the download inside the unzip task, so download and
            // extraction both run on the thread pool, and a failed download faults the returned
            // task.
            var unzipTask = FileZipper.UnZipFileAsync(() => NewClient.GetStreamAsync(link).Result, CommonData.AssestFolderFullName, progressReport);

            if (OnCompetionAction != null)
            {
                // Runs only when extraction succeeds and always passes true; on a fault or
                // cancellation the callback is not called.
                unzipTask.ContinueWith(_ =>
               {
                   OnCompetionAction(true);
               }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
            return unzipTask;
        }
    }
}
