/*
 * Extends the FFImageLoading cached image so that Source, LoadingPlaceholder and ErrorPlaceholder
 * accept either an ImageSource or a plain string. Each bindable property's change callback turns
 * the bound value into an ImageSource through ImagesExtensions.SetImageSource and assigns it to
 * the matching CLR property. A string becomes a file image under the folder returned by
 * ImagesExtensions.GetFolderName. The CLR property keeps the converted value in its own field and
 * forwards it to the base property that FFImageLoading loads from.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace GarviRo.CustomRenderers
{
    public class CachedImage : FFImageLoading.Forms.CachedImage
    {
        #region Fields

        /// <summary>
        /// These three are typed object rather than ImageSource so that a binding can deliver a
        /// string, and they hide the base class fields of the same names.
        /// </summary>
        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(nameof(LoadingPlaceholder), typeof(object), typeof(CachedImage), null, BindingMode.OneWay, null, LoadingPlaceholderPropertyChanged);
        public static readonly BindableProperty ErrorPlaceholderProperty = BindableProperty.Create(nameof(ErrorPlaceholder), typeof(object), typeof(CachedImage), null, BindingMode.OneWay, null, ErrorPlaceholderPropertyChanged);
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(object), typeof(CachedImage), null, BindingMode.OneWay, null, SourcePropertyChanged);

        private ImageSource _ErrorPlaceholder;

        private ImageSource _LoadingPlaceholder;

        private ImageSource _Source;

        /// <summary>
        /// A value that is neither a string nor an ImageSource converts to null, which clears the
        /// base placeholder.
        /// </summary>
        private static void ErrorPlaceholderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = bindable as CachedImage;
            instance.ErrorPlaceholder = ImagesExtensions.SetImageSource(newValue);
        }

        private static void LoadingPlaceholderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = bindable as CachedImage;
            instance.LoadingPlaceholder = ImagesExtensions.SetImageSource(newValue);
        }

        private static void SourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = bindable as CachedImage;
            instance.Source = ImagesExtensions.SetImageSource(newValue);
        }

        #endregion Fields

        #region Properties

        /// <summary>
        /// The converter lets a XAML attribute string resolve through the same cached file lookup;
        /// the getter returns the local field, not the base property.
        /// </summary>
        [TypeConverter(typeof(CustomImageConverter))]
        public new ImageSource LoadingPlaceholder
        {
            get
            {
                return _LoadingPlaceholder;
            }
            set
            {
                _LoadingPlaceholder = value;
                base.LoadingPlaceholder = value;
            }
        }

        [TypeConverter(typeof(CustomImageConverter))]
        public new ImageSource ErrorPlaceholder
        {
            get
            {
                return _ErrorPlaceholder;
            }
            set
            {
                _ErrorPlaceholder = value;
                base.ErrorPlaceholder = value;
            }
        }

        [TypeConverter(typeof(CustomImageConverter))]
        public new ImageSource Source
        {
            get
            {
                return _Source;
            }
            set
            {
                _Source = value;
                base.Source = value;
            }
        }

        #endregion Properties
    }
}
