/*
 * Code-behind for a support info popup page whose constructor only loads its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant.Controls.Compound
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CTSupportInfoPopup : BindableRgPluginsPopupPage
    {
        public CTSupportInfoPopup() => InitializeComponent();
    }
}
