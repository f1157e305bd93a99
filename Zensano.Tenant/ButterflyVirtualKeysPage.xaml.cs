/*
 * A page that hands its view model to the generic base page, then builds its XAML-declared
 * controls.
 */
namespace Zensano.Tenant;

public partial class ButterflyVirtualKeysPage : BindableNavigablePage<ButterflyVirtualKeysViewModel>
{
    public ButterflyVirtualKeysPage(ButterflyVirtualKeysViewModel vm) : base(vm)
    {
        InitializeComponent();
    }

}
