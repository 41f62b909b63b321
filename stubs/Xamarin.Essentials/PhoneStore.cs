// Stand-in for Xamarin.Essentials on the stand-in phone: the file that keeps Preferences and SecureStorage,
// under the user's local application data, as the phone keeps an app's data.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Keeps every value as plain text in a JSON file that is read again on each call;
    /// Xamarin.Essentials keeps Preferences in Android shared preferences instead.
    /// </summary>
    internal class PhoneStore
    {
        private readonly object sync = new object();
        private readonly string fileName;

        public PhoneStore(string fileName) => this.fileName = fileName;

        private string FilePath
        {
            get
            {
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, fileName);
            }
        }

        private Dictionary<string, string> Read() =>
            File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();

        public string Get(string key)
        {
            lock (sync)
                return Read().TryGetValue(key, out var value) ? value : null;
        }

        public void Set(string key, string value)
        {
            lock (sync)
            {
                var values = Read();
                values[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
        }

        public bool Remove(string key)
        {
            lock (sync)
            {
                var values = Read();
                var removed = values.Remove(key);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
                return removed;
            }
        }

        public void Clear()
        {
            lock (sync)
                File.WriteAllText(FilePath, "{}");
        }
    }
}
