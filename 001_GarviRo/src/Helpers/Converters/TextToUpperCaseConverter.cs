/*
 * A binding converter, used one way only, that turns any bound value into its text in capitals.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GarviRo.Helpers.Converters
{
    /// <summary>
    /// Shows the bound text in capitals; null stays null.
    /// </summary>
    public class TextToUpperCaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value, not only a string, first becomes text through ToString; ToUpper then uses
            // the thread's current culture, not the culture argument.
            return value?.ToString().ToUpper();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
