/*
 * Binding converter from a numeric request status to its display name: the status indexes Names,
 * and null, zero, negative or out-of-range values give an empty string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Solmedex.Helpers
{
    public class RequestStatusName : IValueConverter
    {
        static readonly string[] Names = { "", "جدید", "در حال بررسی", "ارجاع شده", "لغو شده", "انجام شده", "رد شده" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Text that Convert.ToInt64 cannot parse throws here.
            long status = value == null ? 0 : System.Convert.ToInt64(value);
            return status > 0 && status < Names.Length ? Names[status] : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }
    }
}
