/*
 * XAML page that takes its view model in the constructor and hands it to the generic base page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuccessfulParkingPaymentPage : BindableNavigablePage<SuccessfulParkingPaymentViewModel>
    {
        public SuccessfulParkingPaymentPage(SuccessfulParkingPaymentViewModel vm) : base(vm)
        {
            // Builds the controls declared in the page's compiled XAML.
            InitializeComponent();
        }
    }
}
