/*
 * Colours a status string: FOLLOW-UP is yellow, OPEN green and CLOSED red from the app palette,
 * and anything else is gray. Converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Upper-casing with the invariant culture makes "open" and "Open" match. A null value
            // switches on null and falls through to gray.
            switch (value?.ToString().ToUpperInvariant())
            {
                case "FOLLOW-UP":
                    return Colors.Yellow;
                case "OPEN":
                    return Colors.Green;
                case "CLOSED":
                    return Colors.RedColor;
                default:
                    return Color.Gray;
            }
        } 

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
