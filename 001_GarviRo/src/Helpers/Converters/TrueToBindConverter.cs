using System;
using System.Globalization;
using Xamarin.Forms;

namespace GarviRo.Helpers.Converters
{
    /// <summary>
    /// Passes true through; any value that is not true (false, null, another type) gives false.
    /// </summary>
    public class TrueToBindConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool flag && flag;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool flag && flag;
        }
    }
}
