/*
 * Code-behind for a XAML view typed to BaseLeaseViewModel; constructing it loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class LeaseTabSelectorPartialView : BindableContentView<BaseLeaseViewModel>
    {
        public LeaseTabSelectorPartialView()
        {
            // Creates the elements declared in the paired XAML, which must exist before they are
            // used.
            InitializeComponent();
        }
    }
}
