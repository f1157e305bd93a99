using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A custom CTButton control.
    /// </summary>
    public class CTButton : Button
    {
        /// <summary>
        /// The CTEnabled property.
        /// </summary>
        public static readonly BindableProperty CTEnabledProperty =
            BindableProperty.Create(nameof(CTEnabled), typeof(bool), typeof(CTButton), true, propertyChanged: (bindable, oldValue, newValue) =>
            {
                // Ignores bindables that are not CTButton.
                var button = bindable as CTButton;
                if (button != null)
                    button.UpdateEnabled();
            });

        /// <summary>
        /// Gets or sets the CTEnabled. When false the button is greyed out and does not run its command.
        /// </summary>
        public bool CTEnabled
        {
            get => (bool)GetValue(CTEnabledProperty);
            set => SetValue(CTEnabledProperty, value);
        }

        /// <summary>
        /// A disabled button is dimmed to half opacity. The default true never fires the change
        /// handler, so the plain Button state (enabled, opacity 1) already matches.
        /// </summary>
        void UpdateEnabled()
        {
            IsEnabled = CTEnabled;
            Opacity = CTEnabled ? 1.0 : 0.5;
        }
    }
}
