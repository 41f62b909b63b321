// The phone stand-in's start-up, shared by the Device program and the tests: it starts the backend stand-in
// (unless GARVIRO_SERVICE_URL names a server), points the app and the phone at it, and plays Android's part
// of a cold start (MainApplication.OnCreate, SplashActivity, MainActivity.OnCreate) on the phone's UI thread.
using System;
using Android.StandIn;
using GarviRo.CommonUtilities;
using GarviRo.Server;
using Xamarin.Forms.Platform.Android;

namespace GarviRo.StandIn
{
    public sealed class PhoneSession : IDisposable
    {
        private static PhoneSession current;

        private PhoneSession(ServerHost server, string serviceUrl)
        {
            Server = server;
            ServiceUrl = serviceUrl;
        }

        /// <summary>The backend stand-in started for this session (null when GARVIRO_SERVICE_URL names a server).</summary>
        public ServerHost Server { get; }

        /// <summary>The backend's address, ending with '/'.</summary>
        public string ServiceUrl { get; }

        /// <summary>The screen as the phone drew it first, right after the launch.</summary>
        public string FirstFrame { get; private set; }

        /// <summary>The phone's screen: its commands and text.</summary>
        public PhoneScreen Screen => PhoneScreen.Current;

        /// <summary>
        /// Starts the backend (on 127.0.0.1, any free port) unless <paramref name="serviceUrl"/> or GARVIRO_SERVICE_URL
        /// names one, then launches the app as a tap on its icon does. The app runs once in a process.
        /// </summary>
        public static PhoneSession Start(string serviceUrl = null)
        {
            if (current != null)
                throw new InvalidOperationException("The app already runs on this phone.");
            // The app's own data folder exists on a phone from its installation on.
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            serviceUrl = serviceUrl ?? Environment.GetEnvironmentVariable("GARVIRO_SERVICE_URL");
            ServerHost server = null;
            if (string.IsNullOrWhiteSpace(serviceUrl))
            {
                server = ServerHost.Start();
                serviceUrl = server.BaseUrl;
            }
            if (!serviceUrl.EndsWith("/"))
                serviceUrl += "/";
            Phone.ServerUrl = serviceUrl;
            CommonData.ServiceURL = serviceUrl;
            current = new PhoneSession(server, serviceUrl);
            UiThread.Start();
            // The first frame is drawn as the launch returns, before the UI thread runs what the start-up queued meanwhile.
            UiThread.Invoke(() =>
            {
                Phone.Launch(typeof(GarviRo.Droid.MainActivity).Assembly);
                current.FirstFrame = current.Screen.Look();
            });
            return current;
        }

        public void Dispose()
        {
            Server?.Dispose();
        }
    }
}
