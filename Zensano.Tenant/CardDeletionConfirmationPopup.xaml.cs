/*
 * Popup page built from compiled XAML; its constructor passes the given
 * ParkingPaymentDetailsViewModel to the base popup class.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardDeletionConfirmationPopup : BindableRgPluginsPopupPage<ParkingPaymentDetailsViewModel>
    {
        public CardDeletionConfirmationPopup(ParkingPaymentDetailsViewModel args) : base(args)
        {
            // Builds the XAML-declared elements, after the base constructor has received the view
            // model.
            InitializeComponent();
        }
    }
}
