/*
 * Wires App Center analytics and crash reporting into the app, and offers extension methods that
 * send errors and events to App Center and to CommonData.Logger. Init registers its hooks only
 * when no debugger is attached. Crash reports get the current user token attached, the Token
 * custom property follows LoginHelper's login changes, and each appearing page is logged as an
 * event named after its type. TrackError and TrackEvent do not depend on Init and always write to
 * the local logger as well.
 */
using GarviRo.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using GarviRo.Models;
using System.Diagnostics;
using GarviRo.CommonUtilities;

namespace GarviRo.Helpers
{
    public static class AppCenterMethods
    {
        public static void Init()
        {
            if (!Debugger.IsAttached)
            {
                // Production and the enum's default value start without the Distribute service;
                // every other project status adds it.
                if(Config.ProjectStatus == Config.ProjectStatusValues.Production || Config.ProjectStatus == default(Config.ProjectStatusValues))
                    AppCenter.Start("ios=YOUR_IOS_APP_SECRET;android=YOUR_ANDROID_APP_SECRET;", typeof(Analytics), typeof(Crashes));
                else
                    AppCenter.Start("ios=YOUR_IOS_APP_SECRET;android=YOUR_ANDROID_APP_SECRET;", typeof(Analytics), typeof(Crashes), typeof(Microsoft.AppCenter.Distribute.Distribute));

                Crashes.GetErrorAttachments += (ErrorReport _) => new[]{
                ErrorAttachmentLog.AttachmentWithText("Token", LoginHelper.LogInModel?.UserToken ?? "Not logged in") };

                AppCenter.LogLevel = LogLevel.Error;

                LoginHelper.LoginDetailChanged += (userdetails) =>
                {
                    // Runs on every login change; a null user detail records the text Not logged
                    // in.
                    AppCenter.SetCustomProperties(
                       new CustomProperties().
                      Clear("Token"));


                    AppCenter.SetCustomProperties(
                       new CustomProperties().
                      Set("Token", userdetails?.UserToken ?? "Not logged in"));
                };

                Application.Current.PageAppearing += (object s, Page e) =>
                {
                    try
                    {
                        var eventKey = e.GetType().Name;
                        // Navigation and drawer container types are skipped, so their appearing
                        // adds no events alongside the pages they host.
                        if (eventKey.Equals(nameof(NavigationPage)) ||
                            eventKey.Equals(nameof(DrawerPageMaster)) ||
                            eventKey.Equals(nameof(DrawerPage)))
                            return;

                        TrackEvent(eventKey);
                    }
                    catch (Exception ex)
                    {
                        ex.TrackError();
                    }
                };
            }


        }
        /// <summary>
        /// The caller attributes let the compiler fill in the calling member, source file and line.
        /// These are sent with the exception to Crashes and written to the logger.
        /// </summary>
        public static void TrackError(this Exception ee, [CallerMemberName] string memberName = null,
                 [CallerFilePath] string filePath = null,
                 [CallerLineNumber] int lineNumber = -1)
        {
            Crashes.TrackError(ee, new Dictionary<string, string>
            {
                { "memberName", memberName},
                { "filePath", filePath},
                { "lineNumber", lineNumber.ToString()},
            });

            CommonData.Logger.Write(ee, $"{"memberName"}={memberName} {Environment.NewLine}  {"filePath"}={filePath} {Environment.NewLine} {"lineNumber"}={lineNumber} ");

        }

        public static void TrackError(this Exception ee, IDictionary<string, string> keyValuePairs)
        {

            Crashes.TrackError(ee, keyValuePairs);
            CommonData.Logger.Write(ee, null, keyValuePairs);
        }
        public static void TrackEvent(string eventKey, IDictionary<string, string> keyValuePairs = null)
        {
            Analytics.TrackEvent(eventKey, keyValuePairs);
            CommonData.Logger.Write(eventKey, keyValuePairs);
        }
    }
}
