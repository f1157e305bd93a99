/*
 * Colours an element from a bool: true gives the IconGray palette colour, and false or any
 * non-bool gives Color.Default. Converting back always returns Color.Default.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BooleanToEmergencyMessageColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isValid ? isValid ? Colors.IconGray : Color.Default : Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Color.Default;
        }
    }
}
