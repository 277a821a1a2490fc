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

            var scoreType = (bool)value ? "#FFFFFF" : "#ffe0b2";
            return scoreType;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "#FFFFFF";
        }
    }
}
