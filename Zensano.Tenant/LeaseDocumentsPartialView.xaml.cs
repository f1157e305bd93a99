/*
 * Code-behind of a XAML content view bound to a BaseLeaseViewModel. The constructor only loads the
 * compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeaseDocumentsPartialView : BindableContentView<BaseLeaseViewModel>
    {
        public LeaseDocumentsPartialView()
        {
            InitializeComponent();
        }
    }
}
