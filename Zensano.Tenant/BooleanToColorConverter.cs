/*
 * Maps a boolean to one of two colours held as bindable properties, so they can be set or bound in
 * XAML. True gives ValidColor, false gives InvalidColor, and any other value, including null,
 * gives Color.Default.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BooleanToColorConverter : BindableObject, IValueConverter
    {
        #region IValueConverter implementation

        /// <summary>
        /// Both properties are declared on this converter type, and instances read them through
        /// GetValue.
        /// </summary>
        public static readonly BindableProperty InvalidColorProperty = BindableProperty.Create(nameof(InvalidColor), typeof(Color), typeof(BooleanToColorConverter), null);
        public static readonly BindableProperty ValidColorProperty = BindableProperty.Create(nameof(ValidColor), typeof(Color), typeof(BooleanToColorConverter), null);

        public Color InvalidColor
        {
            get { return (Color)GetValue(InvalidColorProperty); }
            set { SetValue(InvalidColorProperty, value); }
        }

        public Color ValidColor
        {
            get { return (Color)GetValue(ValidColorProperty); }
            set { SetValue(ValidColorProperty, value); }
        }

        /// <summary>
        /// For example, true returns ValidColor, false returns InvalidColor, and a string "true" is
        /// not a bool, so it returns Color.Default.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                bool val = (bool)value;

                if (val == true)
                    return ValidColor;
                else
                    return InvalidColor;
            }
            else
                return Color.Default;
        }

        /// <summary>
        /// Mirrors Convert exactly. It expects a boolean and returns a colour, not the boolean
        /// source value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                bool val = (bool)value;

                if (val == true)
                    return ValidColor;
                else
                    return InvalidColor;
            }
            else
                return Color.Default;
        }

        #endregion
    }
}
