/*
 * Xamarin.Forms page code-behind that takes its view model in the constructor and passes it to the
 * base page.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public partial class ButterflyOpenDoorPage : BindableNavigablePage<ButterflyOpenDoorViewModel>
    {
        public ButterflyOpenDoorPage(ButterflyOpenDoorViewModel vm) : base(vm)
        {
            InitializeComponent();
        }
    }
}
