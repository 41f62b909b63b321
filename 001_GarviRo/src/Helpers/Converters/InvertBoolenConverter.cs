using System;
using System.Globalization;
using Xamarin.Forms;

namespace GarviRo.Helpers.Converters
{
    /// <summary>
    /// Gives the opposite of the bound bool, both ways (e.g. a control enabled while not busy).
    /// </summary>
    public class InvertBoolenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }
    }
}
