// Stand-in for the Converters part of Xamarin.CommunityToolkit (package Xamarin.CommunityToolkit):
// InvertedBoolConverter, with the package's behaviour (true <-> false both ways; a value that is not a bool
// throws ArgumentException).
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Converters
{
    public class InvertedBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => InverseBool(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => InverseBool(value);

        static bool InverseBool(object value)
        {
            if (value is bool result)
                return !result;
            throw new ArgumentException("Value is not a valid boolean", nameof(value));
        }
    }
}
