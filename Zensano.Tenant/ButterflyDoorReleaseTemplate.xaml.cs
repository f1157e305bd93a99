/*
 * Code-behind for a view whose layout is compiled from its XAML markup at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButterflyDoorReleaseTemplate : CTGrid
    {
        public ButterflyDoorReleaseTemplate()
        {
            // Creates the elements declared in the XAML; they do not exist before this call.
            InitializeComponent();
        }
    }
}
