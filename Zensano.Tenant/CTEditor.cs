using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A custom CTEditor control.
    /// </summary>
    public class CTEditor : Editor
    {
        /// <summary>
        /// The Padding property.
        /// </summary>
        public static readonly BindableProperty PaddingProperty =
            BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(CTEditor), new Thickness());

        /// <summary>
        /// Gets or sets the Padding.
        /// </summary>
        public Thickness Padding
        {
            // This class only stores the value; nothing here applies it. The default is a zero
            // Thickness on every side.
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }
    }
}
