// Stand-in for Android.Content.Context and Intent (part of the Mono.Android stand-in).
using System;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
    }

    public class Intent : Java.Lang.Object
    {
        public Intent()
        {
        }

        public Intent(string action) => Action = action;

        public Intent(Context packageContext, Type type) => Component = type;

        public string Action { get; set; }

        /// <summary>The activity or service class the intent names, if any.</summary>
        public Type Component { get; set; }

        public Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            (Extras ?? (Extras = new Bundle())).PutString(name, value);
            return this;
        }

        public Intent PutExtras(Bundle extras)
        {
            if (extras != null)
                foreach (var key in extras.KeySet())
                    PutExtra(key, extras.GetString(key));
            return this;
        }
    }
}
