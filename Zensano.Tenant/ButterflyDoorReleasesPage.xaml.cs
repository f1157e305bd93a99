/*
 * Hosts the door-release list: hands its view model to the base page, then loads the XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class ButterflyDoorReleasesPage : BindableNavigablePage<ButterflyDoorReleasesViewModel>
    {
        public ButterflyDoorReleasesPage(ButterflyDoorReleasesViewModel vm) : base(vm)
        {
            InitializeComponent();
        }
    }
}
