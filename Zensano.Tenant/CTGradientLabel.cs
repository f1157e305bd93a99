using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A custom Label whose text is drawn with a vertical gradient from TextColor1 to TextColor2.
    /// </summary>
    public class CTGradientLabel : Label
    {
        /// <summary>
        /// The TextColor1 property.
        /// </summary>
        public static readonly BindableProperty TextColor1Property =
            BindableProperty.Create(nameof(TextColor1), typeof(Color), typeof(CTGradientLabel), Color.Default);

        /// <summary>
        /// The TextColor2 property.
        /// </summary>
        public static readonly BindableProperty TextColor2Property =
            BindableProperty.Create(nameof(TextColor2), typeof(Color), typeof(CTGradientLabel), Color.Default);

        /// <summary>
        /// Gets or sets the TextColor1.
        /// </summary>
        public Color TextColor1
        {
            // Both gradient colours default to Color.Default, so an end that was never set reads
            // back as Color.Default and not as the label's TextColor.
            get => (Color)GetValue(TextColor1Property);
            set => SetValue(TextColor1Property, value);
        }

        /// <summary>
        /// Gets or sets the TextColor2.
        /// </summary>
        public Color TextColor2
        {
            // Holds the other end of the vertical gradient. It is stored and read the same way as
            // TextColor1.
            get => (Color)GetValue(TextColor2Property);
            set => SetValue(TextColor2Property, value);
        }
    }
}
