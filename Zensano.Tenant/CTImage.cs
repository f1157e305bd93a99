using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A custom CTImage control.
    /// </summary>
    public class CTImage : Image
    {
        /// <summary>
        /// The TintColor property.
        /// </summary>
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(CTImage), Color.Default);

        /// <summary>
        /// Gets or sets the TintColor.
        /// </summary>
        public Color TintColor
        {
            // Reads back as Color.Default until a tint is set. This property holds only the value.
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }
}
