/*
 * Compiled XAML code-behind for the template that displays a single virtual key in a grid.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButterflyVirtualKeyTemplate : CTGrid
    {
        public ButterflyVirtualKeyTemplate()
        {
            InitializeComponent();
        }
    }
}
