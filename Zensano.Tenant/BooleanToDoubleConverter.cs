/*
 * Maps a bool to one of two configurable numbers for bindings. Anything not true, including null
 * or non-bool input, gives FalseNumber.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BooleanToDoubleConverter : IValueConverter
    {
        public double FalseNumber { get; set; }

        public double TrueNumber { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var number = value is bool flag && flag ? TrueNumber : FalseNumber;
            // An int target receives the number truncated toward zero, so 0.9 becomes 0.
            return targetType == typeof(int) ? (object)(int)number : number;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
