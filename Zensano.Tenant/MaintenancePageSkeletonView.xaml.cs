/*
 * Code-behind for a XAML view typed to MaintenancePageViewModel, with its markup compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaintenancePageSkeletonView : BindableContentView<MaintenancePageViewModel>
    {
        public MaintenancePageSkeletonView()
        {
            // Builds the elements declared in the XAML, which exist only after this call.
            InitializeComponent();
        }
    }
}
