using System;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace GarviRo.Helpers
{
    /// <summary>
    /// The app's settings, kept on the phone in its preferences so they outlive a restart. Objects
    /// are stored as JSON under their key; Search reads them back from the same store.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The chat wallpaper (an image URL or file); null when none is set.
        /// </summary>
        public static string BackgroundImage
        {
            get => Preferences.Get(nameof(BackgroundImage), null);
            set => SetString(nameof(BackgroundImage), value);
        }

        /// <summary>
        /// The chat message font size, as text; null until the user picks one.
        /// </summary>
        public static string FontSizeForMessage
        {
            get => Preferences.Get(nameof(FontSizeForMessage), null);
            set => SetString(nameof(FontSizeForMessage), value);
        }

        /// <summary>
        /// The chat time font size, as text; null until the user picks one.
        /// </summary>
        public static string FontSizeForTime
        {
            get => Preferences.Get(nameof(FontSizeForTime), null);
            set => SetString(nameof(FontSizeForTime), value);
        }

        /// <summary>
        /// When the asset zip was last checked; MinValue before the first check, so any server
        /// date is newer.
        /// </summary>
        public static DateTime DownloadAssestDate
        {
            get => Preferences.Get(nameof(DownloadAssestDate), DateTime.MinValue);
            set => Preferences.Set(nameof(DownloadAssestDate), value);
        }

        /// <summary>
        /// Whether the knowledge bank search keeps its last parameters.
        /// </summary>
        public static bool IsLastSearchSaved_Knowledge
        {
            get => Preferences.Get(nameof(IsLastSearchSaved_Knowledge), false);
            set => Preferences.Set(nameof(IsLastSearchSaved_Knowledge), value);
        }

        public static void SaveData<T>(T data, string key)
        {
            SetString(key, data == null ? null : JsonConvert.SerializeObject(data));
        }

        /// <summary>
        /// The object saved under key by SaveData, or default when nothing is saved.
        /// </summary>
        internal static T GetData<T>(string key)
        {
            var json = Preferences.Get(key, null);
            return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }

        private static void SetString(string key, string value)
        {
            if (value == null)
            {
                Preferences.Remove(key);
            }
            else
            {
                Preferences.Set(key, value);
            }
        }
    }
}
