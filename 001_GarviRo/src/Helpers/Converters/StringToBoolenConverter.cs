using System;
using System.Globalization;
using Xamarin.Forms;

namespace GarviRo.Helpers.Converters
{
    /// <summary>
    /// True when the bound text is not null or empty (shows a view only when it has text).
    /// </summary>
    public class StringToBoolenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value?.ToString());
        }

        /// <summary>
        /// A visibility cannot give back the text it came from, so the source is left as it is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
