// Stand-in for the platform services that Xamarin.Forms.Platform.Android gives Xamarin.Forms on a phone
// (Device.PlatformServices, the animation ticker, the device info, the system styles, isolated storage and
// the Application.Properties store), part of the Xamarin.Forms.Platform.Android stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// RequestedTheme is fixed at Light in this stub, while on Android it follows the device's
    /// night-mode setting and can be Dark.
    /// </summary>
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !UiThread.IsCurrent;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(input ?? "")));

        public string GetMD5Hash(string input) => Hex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input ?? "")));

        /// <summary>
        /// Every name gives Color.Default in this stub, while Android resolves the platform's named
        /// colors to real colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>Android's sizes in scaled pixels.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                default:
                    return 14;
            }
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            NativeMeasure.Measure(view, widthConstraint, heightConstraint);

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneIsolatedStorage();

        public void OpenUriAction(Uri uri) => global::Android.StandIn.Phone.Show("browser", uri.ToString());

        public void QuitApplication()
        {
            // The app asks the phone to end it; the screen shows the home screen from then on.
            PhoneScreen.Current?.AppQuit();
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                    UiThread.PostDelayed(Tick, interval);
            }
            UiThread.PostDelayed(Tick, interval);
        }

        private static string Hex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("x2")));
    }

    /// <summary>The animation clock: while animations run, it signals them on the UI thread every 16 ms.</summary>
    internal sealed class PhoneTicker : Ticker
    {
        /// <summary>
        /// Frames here come from reposting every 16 ms on the UI thread, so their pace drifts with
        /// the queue's load, unlike Android's ticker, which is driven by the display's frame
        /// callbacks.
        /// </summary>
        private static int running;
        private int generation;
        private bool enabled;

        /// <summary>True while animations run.</summary>
        public static bool Running => Volatile.Read(ref running) > 0;

        protected override void EnableTimer()
        {
            if (!enabled)
            {
                enabled = true;
                Interlocked.Increment(ref PhoneTicker.running);
            }
            int mine = Interlocked.Increment(ref generation);
            long last = Environment.TickCount;
            void Frame()
            {
                if (Volatile.Read(ref generation) != mine)
                    return;
                long now = Environment.TickCount;
                SendSignals((int)Math.Max(1, now - last));
                last = now;
                if (Volatile.Read(ref generation) == mine)
                    UiThread.PostDelayed(Frame, TimeSpan.FromMilliseconds(16));
            }
            UiThread.PostDelayed(Frame, TimeSpan.FromMilliseconds(16));
        }

        protected override void DisableTimer()
        {
            Interlocked.Increment(ref generation);
            if (enabled)
            {
                enabled = false;
                Interlocked.Decrement(ref running);
            }
        }
    }

    /// <summary>A phone of 411 x 843 density-independent pixels (2.625 pixels each), held upright.</summary>
    internal sealed class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// The size and the 2.625 density are fixed, and the orientation never changes here, while
        /// the Android DeviceInfo reads the display metrics and updates them when the phone
        /// rotates.
        /// </summary>
        public const double Width = 411;
        public const double Height = 843;

        public override Size PixelScreenSize => new Size(Width * ScalingFactor, Height * ScalingFactor);

        public override Size ScaledScreenSize => new Size(Width, Height);

        public override double ScalingFactor => 2.625;
    }

    /// <summary>The system styles of Device.Styles, as the Android platform provides them.</summary>
    public sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Each style sets only a fixed FontSize in this stub, while the Android provider derives
        /// each style from the theme's text appearance attributes, which can also set the text
        /// color and font attributes.
        /// </summary>
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(24);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(16);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(16);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(12);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(16);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14);
            return resources;
        }

        private static Style LabelStyle(double fontSize)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
            return style;
        }
    }

    /// <summary>The app's isolated storage: a folder under the phone user's local application data.</summary>
    internal sealed class PhoneIsolatedStorage : IIsolatedStorageFile
    {
        private static string Root
        {
            get
            {
                var root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), ".isolated-storage");
                Directory.CreateDirectory(root);
                return root;
            }
        }

        private static string Full(string path) => Path.Combine(Root, path.TrimStart('/', '\\'));

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>Application.Properties kept in the isolated storage, as the Android platform keeps them.</summary>
    public sealed class PropertiesDeserializer : IDeserializer
    {
        private const string File = "PropertyStore.forms";

        public async Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            var store = new PhoneIsolatedStorage();
            if (!await store.GetFileExistsAsync(File).ConfigureAwait(false))
                return null;
            using (var stream = await store.OpenFileAsync(File, FileMode.Open, FileAccess.Read).ConfigureAwait(false))
            {
                if (stream.Length == 0)
                    return null;
                try
                {
                    var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                    return (IDictionary<string, object>)serializer.ReadObject(stream);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public async Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var store = new PhoneIsolatedStorage();
            using (var stream = await store.OpenFileAsync(File, FileMode.Create, FileAccess.Write).ConfigureAwait(false))
            {
                var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            }
        }
    }
}
