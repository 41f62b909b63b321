/*
 * Converts strings into file-backed ImageSource objects and caches them by string, for use by
 * image views and XAML attributes. ImagesExtensions holds the cache and the folder lookup.
 * CustomImageConverter routes XAML attribute strings to it, and StorageImage routes bound or
 * assigned values to it through SetImageSource. ImagesExtensions.GetFolderName must be set before
 * the first uncached string is converted.
 */
using GarviRo.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;

namespace GarviRo.CustomRenderers
{
    public class StorageImage : Image
    {
        #region Fields

        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(object), typeof(StorageImage), null, BindingMode.OneWay, null, SourcePropertyChanged);

        private ImageSource _SSource;

        /// <summary>
        /// The callback converts the value, then the Source setter converts it again; an
        /// ImageSource passes through unchanged, so the second pass has no effect.
        /// </summary>
        private static void SourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = bindable as StorageImage;
            instance.Source = ImagesExtensions.SetImageSource(newValue);
        }

        #endregion Fields

        #region Properties

        [TypeConverter(typeof(CustomImageConverter))]
        public new object Source
        {
            get
            {
                return _SSource;
            }
            set
            {
                // The getter returns the converted ImageSource or null, never the original string.
                _SSource = ImagesExtensions.SetImageSource(value);
                base.Source = _SSource;
            }
        }

        #endregion Properties
    }

    #region Custom TypeConverter

    public class CustomImageConverter : TypeConverter
    {
        #region Fields

        public static Func<string> GetFolderName;

        #endregion Fields

        #region Methods

        public override bool CanConvertFrom(Type sourceType)
        {
            return base.CanConvertFrom(sourceType);
        }

        public override object ConvertFromInvariantString(string value)
        {
            return ImagesExtensions.ConvertFromInvariantString(value);
        }

        #endregion Methods
    }

    public static class ImagesExtensions
    {
        #region Fields

        public static Func<string> GetFolderName;

        /// <summary>
        /// The cache is keyed by the string as given, not by the full path, so a cached entry keeps
        /// its old folder until ClearCachedImageSources runs.
        /// </summary>
        private static readonly Dictionary<string, ImageSource> CachedImageSources = new Dictionary<string, ImageSource>();

        #endregion Fields

        #region Methods

        internal static object ConvertFromInvariantString(this string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value))
                {
                    return null;
                }

                if (CachedImageSources.TryGetValue(value, out ImageSource finalImageSource))
                {
                    return finalImageSource;
                }

                // For example, with GetFolderName returning /data/img, "logo.png" becomes
                // /data/img/logo.png, and later calls with "logo.png" return that same instance.
                // An unset GetFolderName throws, which is tracked and returns null.
                finalImageSource = ImageSource.FromFile(Path.Combine(GetFolderName(), value));
                CachedImageSources.Add(value, finalImageSource);
                return finalImageSource;
            }
            catch (Exception ex)
            {
                ex.TrackError();
                return null;
            }
        }

        public static void ClearCachedImageSources()
        {
            try
            {
                CachedImageSources?.Clear();
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        internal static ImageSource SetImageSource(object newValue)
        {
            if (newValue is string stringValue)
            {
                return (ImageSource)ConvertFromInvariantString(stringValue);
            }
            else
            {
                // Values that are neither a string nor an ImageSource become null.
                return newValue as ImageSource;
            }
        }

        #endregion Methods
    }

    #endregion Custom TypeConverter
}
