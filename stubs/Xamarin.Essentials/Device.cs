// Stand-in for Xamarin.Essentials' device facts: the values of the stand-in phone, and its network switch.
using System;
using System.Collections.Generic;
using Android.StandIn;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string Name => "GarviRo";

        public static string PackageName => "com.garviro.app";

        public static string VersionString => "1.0.0";

        public static Version Version => new Version(VersionString);

        public static string BuildString => "1";
    }

    public enum DeviceType
    {
        Unknown = 0,
        Physical = 1,
        Virtual = 2,
    }

    public readonly struct DevicePlatform
    {
        private readonly string name;

        private DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public override string ToString() => name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        public static string Name => "GarviRo stand-in phone";

        public static string Model => "StandIn 1";

        public static string Manufacturer => "GarviRo";

        public static string VersionString => "11";

        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceType DeviceType => DeviceType.Virtual;
    }

    public static class VersionTracking
    {
        private const string VersionsKey = "VersionTracking.Versions";
        private const string BuildsKey = "VersionTracking.Builds";

        static VersionTracking()
        {
            // The phone records each version that runs, as the real tracker does on first use.
            Remember(VersionsKey, AppInfo.VersionString);
            Remember(BuildsKey, AppInfo.BuildString);
        }

        public static string CurrentVersion => AppInfo.VersionString;

        public static string CurrentBuild => AppInfo.BuildString;

        public static string PreviousVersion => Previous(VersionsKey);

        public static string FirstInstalledVersion => History(VersionsKey)[0];

        private static List<string> History(string key) =>
            new List<string>(Preferences.Get(key, string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));

        private static void Remember(string key, string value)
        {
            var history = History(key);
            if (history.Count == 0 || history[history.Count - 1] != value)
            {
                history.Add(value);
                Preferences.Set(key, string.Join("|", history));
            }
        }

        private static string Previous(string key)
        {
            var history = History(key);
            return history.Count > 1 ? history[history.Count - 2] : null;
        }
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// A fixed display of 1080 by 2340 at density 2.625, unlike Xamarin.Essentials, which reads
        /// the device's current screen metrics.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.625);
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4,
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        private static EventHandler<ConnectivityChangedEventArgs> changed;

        public static NetworkAccess NetworkAccess => Phone.NetworkOn ? NetworkAccess.Internet : NetworkAccess.None;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                if (changed == null)
                    Phone.NetworkChanged += OnNetworkChanged;
                changed += value;
            }
            remove
            {
                changed -= value;
                if (changed == null)
                    Phone.NetworkChanged -= OnNetworkChanged;
            }
        }

        private static void OnNetworkChanged(bool on) =>
            changed?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess));
    }

    public static class Platform
    {
        /// <summary>
        /// Does nothing in this stub; in Xamarin.Essentials it keeps the activity and sets up the
        /// lifecycle tracking that other features rely on.
        /// </summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
        }
    }
}
