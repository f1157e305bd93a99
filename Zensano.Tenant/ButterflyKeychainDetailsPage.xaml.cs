/*
 * Xamarin.Forms page whose constructor passes the view model it receives to the generic base page.
 */
using Zensano.Tenant.Domain;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class ButterflyKeychainDetailsPage : BindableNavigablePage<ButterflyKeychainDetailsViewModel>
    {
        public ButterflyKeychainDetailsPage(ButterflyKeychainDetailsViewModel vm) : base(vm)
        {
            // Builds the controls declared in this page's XAML markup.
            InitializeComponent();
        }
    }
}
