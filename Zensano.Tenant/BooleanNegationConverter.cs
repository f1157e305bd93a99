/*
 * Negates a boolean in both directions, so two-way bindings stay inverted. A null or non-boolean
 * value throws on the cast.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BooleanNegationConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        #endregion
    }
}
