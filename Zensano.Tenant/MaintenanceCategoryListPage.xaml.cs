/*
 * Xamarin.Forms page with compiled XAML that passes its view model to the BindableNavigablePage
 * base constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaintenanceCategoryListPage : BindableNavigablePage<MaintenanceCategoryListViewModel>
    {
        public MaintenanceCategoryListPage(MaintenanceCategoryListViewModel vm) : base(vm)
        {
            // Builds the controls declared in the XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
