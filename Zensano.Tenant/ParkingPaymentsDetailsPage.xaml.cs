/*
 * Hosts a web view whose navigations to the payment site go to the view model instead of loading.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParkingPaymentsDetailsPage : BindableNavigablePage<ParkingPaymentDetailsViewModel>
    {
        public ParkingPaymentsDetailsPage(ParkingPaymentDetailsViewModel vm)
            : base(vm)
        {
            InitializeComponent();
        }

        void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // A null URL makes the comparison false, so only URLs containing the host, in any
            // case, are intercepted.
            if (e.Url?.IndexOf("paymentsite.example", System.StringComparison.InvariantCultureIgnoreCase) > -1)
            {
                Task.Run(async () =>
                {
                    await ViewModel.SaveCardAsync(e.Url, tokenizationWebView);
                });
                // Cancel is set without waiting for the background save to finish.
                e.Cancel = true;
            }
        }
    }
}
