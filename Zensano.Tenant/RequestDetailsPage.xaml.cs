/*
 * Code-behind of a XAML page bound to a RequestDetailsViewModel. The base constructor receives the
 * view model, and then the compiled XAML is loaded.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestDetailsPage : BindableNavigablePage<RequestDetailsViewModel>
    {
        public RequestDetailsPage(RequestDetailsViewModel vm) : base(vm)
        {
            InitializeComponent();
        }
    }
}
