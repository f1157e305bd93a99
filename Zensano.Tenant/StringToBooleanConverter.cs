/*
 * Turns text such as "true" or "False" into a bool in both directions, and passes anything else
 * through unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class StringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // bool.TryParse ignores case, so "TRUE" gives true, and an actual bool round-trips
            // through its "True"/"False" text. Text it cannot parse, such as "yes", is returned
            // as-is.
            if (value != null && bool.TryParse(value.ToString(), out var parsedValue))
            {
                return parsedValue;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value != null && bool.TryParse(value.ToString(), out var parsedValue))
            {
                return parsedValue;
            }

            return value;
        }
    }
}
