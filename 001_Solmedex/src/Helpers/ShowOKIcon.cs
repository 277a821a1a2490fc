using System;
using System.Globalization;
using Xamarin.Forms;

namespace Solmedex.Helpers
{
    public class ShowOKIcon : IValueConverter
    {
        /// <summary>
        /// True shows the check icon, false the hourglass, and null shows nothing. Non-bool values
        /// fail the cast.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            return (bool)value ? FontAwesomeIcon.Check : FontAwesomeIcon.HourglassStart;
        }

        /// <summary>
        /// Returns the check icon whatever the input.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return FontAwesomeIcon.Check;
        }
    }
}
