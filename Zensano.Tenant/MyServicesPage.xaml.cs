/*
 * XAML-compiled page that passes its view model to the generic base page, then loads its layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyServicesPage : BindableNavigablePage<MyServicesViewModel>
    {
        public MyServicesPage(MyServicesViewModel viewModel) : base(viewModel)
        {
            // Builds the controls declared in this page's XAML markup.
            InitializeComponent();
        }
    }
}
