/*
 * Connects Firebase push notifications to the app. Setup subscribes to the plugin's opened,
 * received and token-refresh events, converts each payload to a string dictionary, forwards it to
 * this class's own events, shows an alert or navigates to the matching page, and tracks the event
 * with AppCenterMethods. Registration follows login state: on a login change or a new token a
 * logged-in device registers, sends its token to the server and subscribes to a topic, while a
 * logged-out one unsubscribes and unregisters. The payload keys Id, Type, GroupId and Title choose
 * the target page, both for a live notification and for one that launched the app.
 */
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarviRo.Helpers;
using GarviRo.Views;
using GarviRo;
using static GarviRo.Helpers.GeneralAPIs;
using Plugin.FirebasePushNotification.Abstractions;
using Xamarin.Forms;
using System.Collections;
using Microsoft.AppCenter.Analytics;
using GarviRo.Models;

namespace GarviRo.Helpers
{
    /// <summary>
    /// Holds the payload values that GeneralMethods.NavigationConditions uses to choose a page.
    /// </summary>
    public class NotificationParamaters
    {
        public string Id;
        public string Type;
        public string GroupId;
        public string Title;
    }

    public static class NotificationHandler
    {
        #region Events

        public static event OnNotificationDelegate OnNotificationReceived;
        public static event OnNotificationDelegate OnNotificationOpened;
        #endregion


        public delegate void OnNotificationDelegate(IDictionary<string, string> Data);

        /// <summary>
        /// Runs Setup on the thread pool; the returned task completes once the plugin handlers are
        /// attached.
        /// </summary>
        public static Task Init()
        {
            return Task.Run(() => { Setup(); });
        }

        /// <summary>
        /// Outside subscribers are notified first, then the in-app alert logic runs, and the event
        /// is tracked last.
        /// </summary>
        public static void NotitiificationRecived(IDictionary<string, string> keyValuePairs)
        {
            OnNotificationReceived?.Invoke(keyValuePairs);
            NotificationReceived(keyValuePairs);
            AppCenterMethods.TrackEvent("Notification Received", keyValuePairs);
        }

        static void Setup()
        {
            CrossFirebasePushNotification.Current.OnNotificationOpened += async (s, e) =>
            {
                // Values that are not strings become null through the as cast.
                var keyvalue = e.Data.ToDictionary(x => x.Key, x => x.Value as string);
                OnNotificationOpened?.Invoke(keyvalue);
                await NotificationOpened(keyvalue);
                AppCenterMethods.TrackEvent("Notification Opened", keyvalue);
            };

            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, notification) =>
            {
                NotitiificationRecived(notification.Data.ToDictionary(x => x.Key, x => x.Value as string));
            };

            // LoginStatusChanged is hooked to each login change and again to every Firebase token
            // refresh, so the server gets a newly issued token while the user is logged in.
            GeneralAPIs.FuntionToCallWhenUserLoggedIn(LoginStatusChanged, ActionType.RunOnLoginChanged);
            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, e) => LoginStatusChanged();
        }

        /// <summary>
        /// Work is moved off the caller's thread. On iOS, registration is marshalled back to the
        /// main thread; on other platforms the token step runs as a continuation of the
        /// registration task.
        /// </summary>
        static void LoginStatusChanged()
        {
            Task.Run(() =>
            {
                if (LoginHelper.IsUserLoggedIn)
                {
                    GeneralAPIs general = new GeneralAPIs();

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await CrossFirebasePushNotification.Current.RegisterForPushNotifications();
                            // The token is sent to the server, and the topic is subscribed, only
                            // once Firebase has produced a non-empty token.
                            if (!string.IsNullOrEmpty(CrossFirebasePushNotification.Current.Token))
                            {
                                general.FireBaseTokenRegistration(CrossFirebasePushNotification.Current.Token);
                                CrossFirebasePushNotification.Current.Subscribe("loogedIn");

                            }
                        });
                    }
                    else
                    {
                        CrossFirebasePushNotification.Current.RegisterForPushNotifications()
                            .ContinueWith(t =>
                            {
                                // A failed registration is reported.
                                t.Exception?.TrackError();
                                if (!string.IsNullOrEmpty(CrossFirebasePushNotification.Current.Token))
                                {
                                    general.FireBaseTokenRegistration(CrossFirebasePushNotification.Current.Token);
                                    CrossFirebasePushNotification.Current.Subscribe("loogedIn");
                                }
                            });
                    }
                }
                else
                {
                    // For a logged-out user, topic subscriptions are dropped and the device stops
                    // receiving pushes.
                    CrossFirebasePushNotification.Current.UnsubscribeAll();
                    CrossFirebasePushNotification.Current.UnregisterForPushNotifications();
                }
            });
        }


        /// <summary>
        /// Handles a notification arriving while the app runs, only on iOS; other platforms do
        /// nothing here. Notifications accepted by ChatNotificationValidator get no alert.
        /// Otherwise an alert shows the payload's aps title and body, unless both are empty, and
        /// choosing Open navigates as if the notification had been tapped.
        /// </summary>
        public static void NotificationReceived(IDictionary<string, string> Data)
        {
            var RunTimePlatform = Device.RuntimePlatform;
            if (RunTimePlatform == Device.iOS)
            {
                var GroupID = Data.GetValue("GroupId");
                var JsonMainBody = Data.GetValue("JsonMainBody");
                var IsValidateChatNotification = GeneralMethods.ChatNotificationValidator(GroupID, JsonMainBody);
                if (!IsValidateChatNotification)
                {
                    var title = Data.GetValue("aps.alert.title");
                    var body = Data.GetValue("aps.alert.body");
                    if (string.IsNullOrEmpty(title) && string.IsNullOrEmpty(body))
                    {
                        return;
                    }
                    AlertMessages.ShowAlertWithOptionFromTask(title, body, "Open", "Ok",
                        async () =>
                        {
                            await NotificationOpened(Data);
                        });
                }
            }
        }

        /// <summary>
        /// Resolves the target page from the payload and sets it as the drawer's detail page or the
        /// main page.
        /// </summary>
        public static Task NotificationOpened(IDictionary<string, string> Data)
        {
            var (page, navPage) = GetPageForNotification(Data);
            return DrawerPage.SetDetailOrMainPage(page, navPage, true);
        }

        public static void ClearAllNotiication()
        {
            CrossFirebasePushNotification.Current.ClearAllNotifications();
        }

        public static (Type, Func<NavigationPage> NavigationPage) GetPageForNotification(IDictionary<string, string> notificationParamaters)
        {
            var paramaters = GetNotificationParamaters(notificationParamaters);
            return GeneralMethods.NavigationConditions(paramaters, paramaters.Title);
        }

        public static NotificationParamaters GetNotificationParamaters(IDictionary<string, string> notificationParamaters)
        {

            return new NotificationParamaters
            {
                Id = notificationParamaters.GetValue("Id"),
                Type = notificationParamaters.GetValue("Type"),
                GroupId = notificationParamaters.GetValue("GroupId"),
                Title = notificationParamaters.GetValue("Title"),
            };
        }

        /// <summary>
        /// For a notification that launched the app: without an Id the landing page is shown; a
        /// logged-out user gets the login page first, whose callback builds the drawer on the
        /// target page; otherwise the drawer is built straight away.
        /// </summary>
        public static void SetPageForNotificationWhenAppIsClosed(IDictionary<string, string> notificationParamaters)
        {
            var paramaters = GetNotificationParamaters(notificationParamaters);
            if (string.IsNullOrEmpty(paramaters.Id))
            {
                DrawerPage.SetMainPageAsLandingPage(false);
                return;
            }
            if (!LoginHelper.IsUserLoggedIn)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage = new LogIn(() =>
                  {
                      InitDrawerPage();
                  }));
                return;
            }
            InitDrawerPage();

            // A local function, so the login callback and the direct path share the parameters
            // captured from the payload.
            Task InitDrawerPage()
            {
                var (page, navPage) = GeneralMethods.NavigationConditions(paramaters, paramaters.Title);
                return DrawerPage.InitDrawerPageAsync(DrawerPage.GetSectionDetails, page, navPage, true);
            }
        }
    }
}
