/*
 * Registers the bindable properties of the PinNumPad layout: button look and spacing, the
 * delete-button image, the PIN dots, and the entered PIN text. Each one is created through
 * BindableProperty.Create with PinNumPad as owner, a typed default, and BindingMode.TwoWay as its
 * default mode. As a result, a binding declared without an explicit mode writes changes made on
 * the control back to its source.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class PinNumPad : StackLayout
    {
        /// <summary>
        /// The name string is the key that bindings resolve in XAML and in SetBinding calls, so
        /// renaming it breaks existing bindings even if the field name stays the same.
        /// </summary>
        public static readonly BindableProperty ButtonBackgroundColorProperty = BindableProperty.Create("ButtonBackgroundColor", typeof(Color), typeof(PinNumPad), Color.Gray, BindingMode.TwoWay);

        public static readonly BindableProperty ButtonBorderColorProperty = BindableProperty.Create("ButtonBorderColor", typeof(Color), typeof(PinNumPad), Color.Transparent, BindingMode.TwoWay);

        /// <summary>
        /// A null default means no delete image is shown until one is assigned or bound.
        /// </summary>
        public static readonly BindableProperty ButtonDeleteImageProperty = BindableProperty.Create("ButtonDeleteImage", typeof(ImageSource), typeof(PinNumPad), null, BindingMode.TwoWay);

        public static readonly BindableProperty ButtonDeleteImageSizeProperty = BindableProperty.Create("ButtonDeleteImageSize", typeof(int), typeof(PinNumPad), 50, BindingMode.TwoWay);

        public static readonly BindableProperty ButtonFontAttributesProperty = BindableProperty.Create("ButtonFontAttributes", typeof(FontAttributes), typeof(PinNumPad), FontAttributes.None, BindingMode.TwoWay);

        public static readonly BindableProperty ButtonFontColorProperty = BindableProperty.Create("ButtonFontColor", typeof(Color), typeof(PinNumPad), Color.Black, BindingMode.TwoWay);

        /// <summary>
        /// The default is taken from Font.Default once, when the static fields are initialised, not
        /// on each read.
        /// </summary>
        public static readonly BindableProperty ButtonFontFamilyProperty = BindableProperty.Create("ButtonFontFamily", typeof(string), typeof(PinNumPad), Font.Default.FontFamily, BindingMode.TwoWay);

        public static readonly BindableProperty ButtonFontSizeProperty = BindableProperty.Create("ButtonFontSize", typeof(int), typeof(PinNumPad), 40, BindingMode.TwoWay);

        public static readonly BindableProperty ButtonHasShadowProperty = BindableProperty.Create("ButtonHasShadow", typeof(bool), typeof(PinNumPad), true, BindingMode.TwoWay);

        public static readonly BindableProperty ButtonHorizontalSpacingProperty = BindableProperty.Create("ButtonHorizontalSpacing", typeof(int), typeof(PinNumPad), 25, BindingMode.TwoWay);

        /// <summary>
        /// The literal is written as 1.0 because the default must match typeof(double); an int 1
        /// would make Create throw during type initialisation.
        /// </summary>
        public static readonly BindableProperty ButtonOpacityProperty = BindableProperty.Create("ButtonOpacity", typeof(double), typeof(PinNumPad), 1.0, BindingMode.TwoWay);

        public static readonly BindableProperty ButtonSizeProperty = BindableProperty.Create("ButtonSize", typeof(int), typeof(PinNumPad), 66, BindingMode.TwoWay);

        public static readonly BindableProperty ButtonVerticalSpacingProperty = BindableProperty.Create("ButtonVerticalSpacing", typeof(int), typeof(PinNumPad), 25, BindingMode.TwoWay);

        /// <summary>
        /// Starts as an empty string rather than null, so reading it before any input gives a
        /// zero-length PIN; with TwoWay, a bound source sees the control's updates.
        /// </summary>
        public static readonly BindableProperty PIN_TextProperty = BindableProperty.Create("PIN_Text", typeof(string), typeof(PinNumPad), string.Empty, BindingMode.TwoWay);

        /// <summary>
        /// Active and inactive colours are separate properties, so filled and empty dots can be
        /// styled independently.
        /// </summary>
        public static readonly BindableProperty PinDotActiveColorProperty = BindableProperty.Create("PinDotActiveColor", typeof(Color), typeof(PinNumPad), Color.White, BindingMode.TwoWay);

        public static readonly BindableProperty PinDotBorderColorProperty = BindableProperty.Create("PinDotBorderColor", typeof(Color), typeof(PinNumPad), Color.Black, BindingMode.TwoWay);

        public static readonly BindableProperty PinDotDistanceProperty = BindableProperty.Create("PinDotDistance", typeof(int), typeof(PinNumPad), 20, BindingMode.TwoWay);

        public static readonly BindableProperty PinDotInactiveColorProperty = BindableProperty.Create("PinDotInactiveColor", typeof(Color), typeof(PinNumPad), Color.Gray, BindingMode.TwoWay);

        public static readonly BindableProperty PinDotOpacityProperty = BindableProperty.Create("PinDotOpacity", typeof(double), typeof(PinNumPad), 1.0, BindingMode.TwoWay);

        public static readonly BindableProperty PinDotSizeProperty = BindableProperty.Create("PinDotSize", typeof(int), typeof(PinNumPad), 14, BindingMode.TwoWay);

        public static readonly BindableProperty PinDotSpacingProperty = BindableProperty.Create("PinDotSpacing", typeof(int), typeof(PinNumPad), 10, BindingMode.TwoWay);
    }
}
