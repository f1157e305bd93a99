/*
 * Uses a bound value's ToString as a ResourceLoader key and returns that text; a null value stays
 * null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class LocalizationConverter : IValueConverter
    {
        object _value;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Kept for ConvertBack, which returns the last source value. One shared instance keeps
            // only the latest value.
            _value = value;

            return value == null ? null : LocalizedString(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _value;
        }

        string LocalizedString(string nameofKey)
        {
            return ResourceLoader.Instance.GetString(nameofKey).Value;
        }
    }
}
