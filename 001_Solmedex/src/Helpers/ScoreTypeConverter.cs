/*
 * Yields true when the bound value is null or prints as "0", so 0 or "0" give true and 5 or "00"
 * give false. Binding back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Solmedex.Helpers
{
    public class ScoreTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return true;

            return value.ToString() == "0";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
