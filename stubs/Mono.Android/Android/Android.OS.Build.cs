// Stand-in for Android.OS.Build, Android.OS.Environment and Android.Provider.Settings (part of the Mono.Android
// stand-in): the phone runs Android 11 (API 30), keeps its shared storage under Phone.DataFolder and has one
// Android id.
using Android.StandIn;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        O = 26,
        R = 30,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(Android.Content.ContentResolver resolver, string name) =>
                name == AndroidId ? Phone.AndroidId : null;
        }
    }
}
