/*
 * Page that hands its ButterflyVisitorPreviewViewModel to the base page, then loads its
 * XAML-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class ButterflyVisitorPreviewPage : BindableNavigablePage<ButterflyVisitorPreviewViewModel>
    {
        public ButterflyVisitorPreviewPage ( ButterflyVisitorPreviewViewModel vm ) : base ( vm )
        {
            InitializeComponent ();
        }
    }
}
