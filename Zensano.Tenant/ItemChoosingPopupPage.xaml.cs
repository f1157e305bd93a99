/*
 * Popup page that passes its view model to the generic base class, then builds its XAML-defined
 * layout.
 */
using Rg.Plugins.Popup.Pages;

namespace Zensano.Tenant
{
    public partial class ItemChoosingPopupPage : BindableRgPluginsPopupPage<ItemChoosingViewModel>
    {
        public ItemChoosingPopupPage(ItemChoosingViewModel vm) : base(vm)
        {
            InitializeComponent();
        }
    }
}
