/*
 * Picks one of two DataTemplates from a bound bool. Both templates are bindable properties, so
 * XAML can set or bind them on the converter resource.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BooleanToDataTemplateConverter : BindableObject, IValueConverter
    {
        /// <summary>
        /// Backing store for InvalidTemplate, the template returned when the bound value is false.
        /// </summary>
        public static readonly BindableProperty InvalidDataTemplateProperty =
            BindableProperty.Create(nameof(InvalidTemplate), typeof(DataTemplate), typeof(BooleanToDataTemplateConverter));

        public DataTemplate InvalidTemplate
        {
            get => (DataTemplate)GetValue(InvalidDataTemplateProperty);
            set => SetValue(InvalidDataTemplateProperty, value);
        }

        /// <summary>
        /// Backing store for ValidTemplate, the template returned when the bound value is true.
        /// </summary>
        public static readonly BindableProperty ValidDataTemplateProperty =
            BindableProperty.Create(nameof(ValidTemplate), typeof(DataTemplate), typeof(BooleanToDataTemplateConverter));

        public DataTemplate ValidTemplate
        {
            get => (DataTemplate)GetValue(ValidDataTemplateProperty);
            set => SetValue(ValidDataTemplateProperty, value);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-bool value, including null, gives null instead of either template.
            return value is bool isValid ? isValid ? ValidTemplate : InvalidTemplate : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Uses the same mapping as Convert, so passing a bool back also returns a template,
            // not a bool.
            return value is bool isValid ? isValid ? ValidTemplate : InvalidTemplate : null;
        }
    }
}
