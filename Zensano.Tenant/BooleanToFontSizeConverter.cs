using System;
using System.Globalization;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A smaller font for a longer text: true gives the small size.
    /// </summary>
    public class BooleanToFontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-bool input gets the normal 14 size, the same as false.
            return value is bool longer && longer ? 10d : 14d;
        }

        /// <summary>
        /// One-way only; binding back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
