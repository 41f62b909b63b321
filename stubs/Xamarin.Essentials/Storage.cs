// Stand-in for Xamarin.Essentials Preferences and SecureStorage: values kept in files on the stand-in phone.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly PhoneStore store = new PhoneStore("preferences.json");

        public static bool ContainsKey(string key) => store.Get(key) != null;

        public static void Remove(string key) => store.Remove(key);

        public static void Clear() => store.Clear();

        public static string Get(string key, string defaultValue) => store.Get(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue) =>
            bool.TryParse(store.Get(key), out var value) ? value : defaultValue;

        public static int Get(string key, int defaultValue) =>
            int.TryParse(store.Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public static double Get(string key, double defaultValue) =>
            double.TryParse(store.Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public static DateTime Get(string key, DateTime defaultValue) =>
            long.TryParse(store.Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var ticks) ? DateTime.FromBinary(ticks) : defaultValue;

        public static void Set(string key, string value) => store.Set(key, value);

        public static void Set(string key, bool value) => store.Set(key, value.ToString());

        public static void Set(string key, int value) => store.Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, double value) => store.Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void Set(string key, DateTime value) => store.Set(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Values sit unencrypted in their own JSON file, apart from Preferences; Xamarin.Essentials
    /// encrypts each value with a key held in the Android KeyStore.
    /// </summary>
    public static class SecureStorage
    {
        private static readonly PhoneStore store = new PhoneStore("securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(store.Get(key));

        public static Task SetAsync(string key, string value)
        {
            store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => store.Remove(key);

        public static void RemoveAll() => store.Clear();
    }
}
