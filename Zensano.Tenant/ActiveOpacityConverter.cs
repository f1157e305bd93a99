/*
 * Maps a bound boolean to an opacity for dimming: true gives 0.5 and false gives full 1, while
 * converting back always yields false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class ActiveOpacityConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is cast straight to bool, so a null or non-boolean input throws.
            return ((bool)value) ? 0.5 : 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }

        #endregion
    }
}
