// Stand-in for Android.Widget.Toast (part of the Mono.Android stand-in): a shown toast appears on the phone
// as Phone.Show("toast", text).
using Android.StandIn;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text) => this.text = text;

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Phone.Show("toast", text);
    }
}
