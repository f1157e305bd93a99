/*
 * Passes the supplied view model to the generic base page, then loads the page's layout declared
 * in XAML.
 */
using Zensano.Tenant.Domain.Common;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;

namespace Zensano.Tenant
{
    public partial class InstantParkReceiptPage : BindableNavigablePage<InstantParkReceiptViewModel>
    {
        public InstantParkReceiptPage(InstantParkReceiptViewModel vm) : base(vm)
        {
            // Runs only after the base constructor has received the view model.
            InitializeComponent();

            
        }
    }
}
