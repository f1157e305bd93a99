using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A custom CTFrame control.
    /// </summary>
    public class CTFrame : Frame
    {
        /// <summary>
        /// The CornerMode property.
        /// </summary>
        public static readonly BindableProperty CornerModeProperty =
            BindableProperty.Create(nameof(CornerMode), typeof(CornerModeType), typeof(CTFrame), CornerModeType.All);

        /// <summary>
        /// Gets or sets the CornerMode.
        /// </summary>
        public CornerModeType CornerMode
        {
            get => (CornerModeType)GetValue(CornerModeProperty);
            set => SetValue(CornerModeProperty, value);
        }

        /// <summary>
        /// Whether the corners given by CornerMode are to be rounded with CornerRadius.
        /// </summary>
        public bool CanDrawCorners()
        {
            return CornerRadius > 0
                && CornerMode != CornerModeType.None
                && CornerMode != CornerModeType.Unknown;
        }
    }
}
