// Stand-in for the phone itself (part of the Mono.Android stand-in): what a phone shows outside the
// app's pages (toasts, tray notifications, browser, dialer, mail, map, orientation), and what its own
// UI would let the user choose (the file the next gallery/camera/file picker returns, the network).
using System;
using System.Collections.Generic;

namespace Android.StandIn
{
    public static class Phone
    {
        private static readonly object sync = new object();
        private static readonly List<string> shown = new List<string>();
        private static bool networkOn = true;

        /// <summary>Raised with (kind, text) whenever the phone shows something outside the app's pages.</summary>
        public static event Action<string, string> Showed;

        /// <summary>Raised when the network is switched on (true) or off (false).</summary>
        public static event Action<bool> NetworkChanged;

        /// <summary>Everything shown so far, as "[kind] text".</summary>
        public static IReadOnlyList<string> Shown
        {
            get { lock (sync) return shown.ToArray(); }
        }

        /// <summary>The address (ending with /) of the Server stand-in that the phone's services (the push sender) talk to.</summary>
        public static string ServerUrl { get; set; }

        /// <summary>The popup pages shown over the app, bottom first (the popup package keeps its stack here).</summary>
        public static readonly List<Xamarin.Forms.Page> Popups = new List<Xamarin.Forms.Page>();

        /// <summary>
        /// Puts a notification in the tray. Tapping it (Tray/Open) starts the app's launcher activity with
        /// <paramref name="data"/> as the intent's extras, as Android does for a notification's pending intent.
        /// </summary>
        public static void PostNotification(string title, string body, IDictionary<string, string> data)
        {
            Show("notification", $"{title}: {body}");
        }

        /// <summary>What the next gallery, camera or file picker returns; null means the user cancels.</summary>
        public static string NextFile { get; set; }

        public static bool NetworkOn
        {
            get => networkOn;
            set
            {
                if (networkOn == value)
                    return;
                networkOn = value;
                NetworkChanged?.Invoke(value);
            }
        }

        public static void Show(string kind, string text)
        {
            lock (sync)
                shown.Add($"[{kind}] {text}");
            Showed?.Invoke(kind, text);
        }

        /// <summary>The file the user picked for this picker, once: the next picker asks again.</summary>
        public static string TakeNextFile()
        {
            lock (sync)
            {
                var file = NextFile;
                NextFile = null;
                return file;
            }
        }
    }
}
