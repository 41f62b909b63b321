// Stand-in for the FFImageLoading.Forms package: CachedImage "loads" its source on the stand-in phone (a file
// or URL that exists gives Success then Finish, else Error then Finish) and keeps what it loaded in a cache.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null, propertyChanged: OnSourceChanged);

        /// <summary>
        /// No code in this stub reads either placeholder, whereas the package shows
        /// LoadingPlaceholder while the source loads and ErrorPlaceholder when loading fails.
        /// </summary>
        public static readonly BindableProperty LoadingPlaceholderProperty =
            BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty ErrorPlaceholderProperty =
            BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage));

        /// <summary>
        /// Aspect, Transformations, DownsampleToViewSize and the fade, cache-type and priority
        /// settings are kept as values but never read here; the package applies them when it loads
        /// and draws the image.
        /// </summary>
        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        public static readonly BindableProperty TransformationsProperty =
            BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage),
                defaultValueCreator: bindable => new List<ITransformation>());

        public static readonly BindableProperty CacheTypeProperty =
            BindableProperty.Create(nameof(CacheType), typeof(CacheType?), typeof(CachedImage));

        public static readonly BindableProperty BitmapOptimizationsProperty =
            BindableProperty.Create(nameof(BitmapOptimizations), typeof(bool?), typeof(CachedImage));

        public static readonly BindableProperty FadeAnimationEnabledProperty =
            BindableProperty.Create(nameof(FadeAnimationEnabled), typeof(bool?), typeof(CachedImage));

        public static readonly BindableProperty FadeAnimationForCachedImagesProperty =
            BindableProperty.Create(nameof(FadeAnimationForCachedImages), typeof(bool?), typeof(CachedImage));

        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty LoadingPriorityProperty =
            BindableProperty.Create(nameof(LoadingPriority), typeof(LoadingPriority), typeof(CachedImage), LoadingPriority.Normal);

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource LoadingPlaceholder
        {
            get => (ImageSource)GetValue(LoadingPlaceholderProperty);
            set => SetValue(LoadingPlaceholderProperty, value);
        }

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource ErrorPlaceholder
        {
            get => (ImageSource)GetValue(ErrorPlaceholderProperty);
            set => SetValue(ErrorPlaceholderProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        public List<ITransformation> Transformations
        {
            get => (List<ITransformation>)GetValue(TransformationsProperty);
            set => SetValue(TransformationsProperty, value);
        }

        public CacheType? CacheType
        {
            get => (CacheType?)GetValue(CacheTypeProperty);
            set => SetValue(CacheTypeProperty, value);
        }

        public bool? BitmapOptimizations
        {
            get => (bool?)GetValue(BitmapOptimizationsProperty);
            set => SetValue(BitmapOptimizationsProperty, value);
        }

        public bool? FadeAnimationEnabled
        {
            get => (bool?)GetValue(FadeAnimationEnabledProperty);
            set => SetValue(FadeAnimationEnabledProperty, value);
        }

        public bool? FadeAnimationForCachedImages
        {
            get => (bool?)GetValue(FadeAnimationForCachedImagesProperty);
            set => SetValue(FadeAnimationForCachedImagesProperty, value);
        }

        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        public LoadingPriority LoadingPriority
        {
            get => (LoadingPriority)GetValue(LoadingPriorityProperty);
            set => SetValue(LoadingPriorityProperty, value);
        }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;

        public event EventHandler<CachedImageEvents.FinishEventArgs> Finish;

        public static Task InvalidateCache(ImageSource source, CacheType cacheType, bool removeSimilar = false) =>
            ImageService.Instance.InvalidateCacheEntryAsync(ImageService.KeyOf(source), cacheType, removeSimilar);

        public static Task InvalidateCache(string key, CacheType cacheType, bool removeSimilar = false) =>
            ImageService.Instance.InvalidateCacheEntryAsync(key, cacheType, removeSimilar);

        private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue) =>
            _ = ((CachedImage)bindable).LoadAsync((ImageSource)newValue);

        private async Task LoadAsync(ImageSource source)
        {
            if (source == null || source.IsEmpty)
                return;
            Exception error = null;
            try
            {
                // Success here means only that the bytes were fetched, since nothing decodes them,
                // so a file or URL holding no valid image still gives Success, where the package
                // reports an error.
                await ImageService.Instance.LoadAsync(source).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                error = e;
            }
            if (!ReferenceEquals(source, Source))
                return;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (error == null)
                    Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs());
                else
                    Error?.Invoke(this, new CachedImageEvents.ErrorEventArgs(error));
                Finish?.Invoke(this, new CachedImageEvents.FinishEventArgs(error == null));
            });
        }
    }

    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
        }

        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(Exception exception) => Exception = exception;

            public Exception Exception { get; }
        }

        public class FinishEventArgs : EventArgs
        {
            public FinishEventArgs(bool loaded) => Loaded = loaded;

            /// <summary>True when the image was loaded, false when it failed.</summary>
            public bool Loaded { get; }
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    /// <summary>The package's Android part.</summary>
    public static class CachedImageRenderer
    {
        /// <summary>
        /// Does nothing in this stub, whereas in the package this call sets up the Android renderer
        /// that images need in order to show.
        /// </summary>
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        string Key { get; }
    }

    public enum LoadingPriority
    {
        Lowest = -6,
        Low = -3,
        Normal = 0,
        High = 3,
        Highest = 6,
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory = 0,
        Disk = 1,
        All = 2,
        None = 3,
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        /// <summary>
        /// These logging flags are stored but never read by this stub.
        /// </summary>
        public bool VerboseLogging { get; set; }

        public bool VerbosePerformanceLogging { get; set; }

        public bool VerboseMemoryCacheLogging { get; set; }

        public bool VerboseLoadingCancelledLogging { get; set; }
    }
}

namespace FFImageLoading
{
    /// <summary>The image loader: fetches a source once and keeps its bytes until the cache entry is invalidated.</summary>
    public class ImageService
    {
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// A single in-memory dictionary with no size limit, no eviction and no disk cache, unlike
        /// the package's separate memory and disk caches.
        /// </summary>
        private readonly Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();

        public static ImageService Instance { get; } = new ImageService();

        public Config.Configuration Config { get; private set; } = new Config.Configuration();

        public void Initialize(Config.Configuration configuration) => Config = configuration;

        public TaskParameter LoadUrl(string url) => new TaskParameter(new UriImageSource { Uri = new Uri(url) });

        public Task InvalidateCacheEntryAsync(string key, CacheType cacheType, bool removeSimilar = false)
        {
            if (cacheType != CacheType.None && key != null)
                lock (cache)
                {
                    cache.Remove(key);
                    if (removeSimilar)
                        foreach (var similar in new List<string>(cache.Keys))
                            if (similar.StartsWith(key, StringComparison.Ordinal))
                                cache.Remove(similar);
                }
            return Task.CompletedTask;
        }

        internal static string KeyOf(ImageSource source)
        {
            switch (source)
            {
                case UriImageSource uri:
                    return uri.Uri?.AbsoluteUri;
                case FileImageSource file:
                    return file.File;
                default:
                    return source?.GetHashCode().ToString();
            }
        }

        /// <summary>Loads the source's bytes: a file on the phone (an app resource when the name is relative), a URL, or a stream.</summary>
        internal async Task<byte[]> LoadAsync(ImageSource source)
        {
            var key = KeyOf(source);
            lock (cache)
                if (key != null && cache.TryGetValue(key, out var cached))
                    return cached;
            byte[] bytes;
            switch (source)
            {
                case UriImageSource uri:
                    bytes = await client.GetByteArrayAsync(uri.Uri).ConfigureAwait(false);
                    break;
                case FileImageSource file:
                    var path = Path.IsPathRooted(file.File)
                        ? file.File
                        : Path.Combine(AppContext.BaseDirectory, "Resources", "drawable", file.File);
                    bytes = File.ReadAllBytes(path);
                    break;
                case StreamImageSource stream:
                    using (var data = await stream.Stream(default).ConfigureAwait(false))
                    using (var copy = new MemoryStream())
                    {
                        await data.CopyToAsync(copy).ConfigureAwait(false);
                        bytes = copy.ToArray();
                    }
                    break;
                default:
                    throw new NotSupportedException(source.GetType().Name);
            }
            lock (cache)
                if (key != null)
                    cache[key] = bytes;
            return bytes;
        }
    }

    public class TaskParameter
    {
        private readonly ImageSource source;

        internal TaskParameter(ImageSource source) => this.source = source;

        /// <summary>Loads the image into the cache without showing it.</summary>
        public Task PreloadAsync() => ImageService.Instance.LoadAsync(source);
    }
}
