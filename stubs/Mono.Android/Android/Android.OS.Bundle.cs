// Stand-in for Android.OS.Bundle (part of the Mono.Android stand-in): a string-keyed value map.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => values.Keys;

        /// <summary>
        /// Get wraps the value in an object that only gives its text, so it cannot be cast to a
        /// Java string or number as on Android.
        /// </summary>
        public Java.Lang.Object Get(string key) =>
            values.TryGetValue(key, out var value) && value != null ? new Boxed(value) : null;

        public void PutString(string key, string value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value?.ToString() : null;

        public void PutLong(string key, long value) => values[key] = value;

        public long GetLong(string key, long defaultValue) =>
            values.TryGetValue(key, out var value) && value is long number ? number : defaultValue;

        public bool IsEmpty => values.Count == 0;

        private class Boxed : Java.Lang.Object
        {
            private readonly object value;

            public Boxed(object value) => this.value = value;

            public override string ToString() => value.ToString();
        }
    }
}
