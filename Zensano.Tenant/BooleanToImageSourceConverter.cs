/*
 * Picks one of two ImageSources from a bound bool. Both images are bindable properties, so XAML
 * can set or bind them on the converter resource.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BooleanToImageSourceConverter : BindableObject, IValueConverter
    {
        /// <summary>
        /// Image returned when the bound value is false.
        /// </summary>
        public static readonly BindableProperty InvalidImageProperty =
            BindableProperty.Create(nameof(InvalidImage), typeof(ImageSource), typeof(BooleanToImageSourceConverter));

        public ImageSource InvalidImage
        {
            get => (ImageSource)GetValue(InvalidImageProperty);
            set => SetValue(InvalidImageProperty, value);
        }

        /// <summary>
        /// Image returned when the bound value is true.
        /// </summary>
        public static readonly BindableProperty ValidImageProperty =
            BindableProperty.Create(nameof(ValidImage), typeof(ImageSource), typeof(BooleanToImageSourceConverter));

        public ImageSource ValidImage
        {
            get => (ImageSource)GetValue(ValidImageProperty);
            set => SetValue(ValidImageProperty, value);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and any other non-bool value give null instead of either image.
            return value is bool isValid ? isValid ? ValidImage : InvalidImage : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Uses the same mapping as Convert, returning an image rather than a bool.
            return value is bool isValid ? isValid ? ValidImage : InvalidImage : null;
        }
    }
}
