/*
 * Gives the tab selector, details and documents partial views the page's own view model, so all
 * three bind to one shared instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeaseInformationPage : BindableNavigablePage<LeaseInformationViewModel>
    {

        protected override void SubscribeToViewModel()
        {
            base.SubscribeToViewModel();
            LeaseTabSelectorPartialView.ViewModel = ViewModel;
            LeaseDetailsPartialView.ViewModel = ViewModel;
            LeaseDocumentsPartialView.ViewModel = ViewModel;
            
        }

        public LeaseInformationPage(LeaseInformationViewModel vm) : base(vm)
        {
            // InitializeComponent builds the XAML-named partial views that SubscribeToViewModel
            // later assigns to; the view model itself is handed to the base constructor.
            InitializeComponent();
        }
    }
}
