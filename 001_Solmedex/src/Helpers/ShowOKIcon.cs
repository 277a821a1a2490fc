using System;
using System.Globalization;
using Xamarin.Forms;

namespace Solmedex.Helpers
{
    public class ShowOKIcon : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            var scoreType = (bool)value ? "\uf00c" : "\uf251";
            return scoreType;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "\uf00c";
        }
    }
}
