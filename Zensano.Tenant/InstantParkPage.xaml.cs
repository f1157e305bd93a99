/*
 * Xamarin.Forms page code-behind that passes its view model to the base page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class InstantParkPage : BindableNavigablePage<InstantParkViewModel>
    {
        public InstantParkPage(InstantParkViewModel vm) : base(vm)
        {
            // Loads the page's XAML-defined controls.
            InitializeComponent();
        }
    }
}
