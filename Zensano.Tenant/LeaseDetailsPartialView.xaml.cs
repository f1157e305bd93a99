/*
 * Code-behind for a compiled XAML view bound to a BaseLeaseViewModel.
 */
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeaseDetailsPartialView : BindableContentView<BaseLeaseViewModel>
    {
        public LeaseDetailsPartialView()
        {
            // Builds the XAML content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
