/*
 * Builds a data template that shows one vehicle's licence plate as a left-aligned label on the
 * instant-park receipt page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class InstantParkReceiptPage : BindableNavigablePage<InstantParkReceiptViewModel>
    {
        #region Methods

        private static DataTemplate CreateLicencePlateTemplate()
        {
            // The factory lambda runs for each templated item, so every item gets its own Label.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontFamily = Fonts.NunitoRegular,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = Colors.DarkBlueTextColor
                };
                // The path resolves against each item's binding context, so items must expose
                // LicencePlate.
                label.SetBinding(Label.TextProperty, nameof(BindableVehicle.LicencePlate));
                return label;
            });
        }
        #endregion
    }
}
