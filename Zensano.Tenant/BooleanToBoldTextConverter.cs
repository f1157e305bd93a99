/*
 * Renders false as bold text and true as normal text. ConvertBack returns Binding.DoNothing, so
 * edits on the target never update the source.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BooleanToBoldTextConverter: IValueConverter
    {
        public BooleanToBoldTextConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value == false ? FontAttributes.Bold : FontAttributes.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
