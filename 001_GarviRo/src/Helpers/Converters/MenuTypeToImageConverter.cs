using System;
using System.Globalization;
using Xamarin.Forms;

namespace GarviRo.Helpers.Converters
{
    /// <summary>
    /// The menu icon of a MenuItemType: its number with ".png", e.g. 3 gives "3.png", as
    /// SectionDetail.MenuItemImage names the tile icons.
    /// </summary>
    public class MenuTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            return System.Convert.ToInt32(value).ToString() + ".png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
