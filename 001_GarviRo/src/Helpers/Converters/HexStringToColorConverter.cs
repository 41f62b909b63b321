using System;
using System.Globalization;
using Xamarin.Forms;

namespace GarviRo.Helpers.Converters
{
    /// <summary>
    /// Turns a hex colour string such as "#FF0000" into a Color. A null or empty string gives the
    /// Color passed as ConverterParameter (Color.Default when there is none).
    /// </summary>
    public class HexStringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fallback = parameter is Color color ? color : Color.Default;
            return (value as string).TryConvertFromHex(fallback);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
