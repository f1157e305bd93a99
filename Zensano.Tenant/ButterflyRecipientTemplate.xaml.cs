/*
 * Code-behind for a XAML view compiled at build time, whose constructor builds the markup-defined
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButterflyRecipientTemplate : CTGrid
    {
        public ButterflyRecipientTemplate()
        {
            // Creates the elements declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
