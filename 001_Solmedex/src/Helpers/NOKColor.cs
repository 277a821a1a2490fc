/*
 * Maps a bool to a background colour string: true or null gives white, and false gives the other
 * colour. A non-bool value throws on the cast.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Solmedex.Helpers
{
    public class NOKColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "#FFFFFF";

            return (bool)value ? "#FFFFFF" : "#ffe0b2";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "#FFFFFF";
        }
    }
}
