/*
 * Code-behind for a popup page that passes its view model to the base page and loads its XAML
 * layout.
 */
namespace Zensano.Tenant.Controls.Compound
{
    public partial class CTImageSourceChoosingPopup : BindableRgPluginsPopupPage<CTImageSourceChoosingPopupViewModel>
    {
        public CTImageSourceChoosingPopup(CTImageSourceChoosingPopupViewModel vm) : base(vm)
        {
            // Builds the controls declared in the XAML half of this partial class.
            InitializeComponent();
        }
    }
}
