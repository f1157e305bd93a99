/*
 * Shows a popup page bound to the disclaimer view model given to the base class, and passes the
 * page's appearing event on to that model.
 */
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class MyServicesDisclaimerPopup : BindableRgPluginsPopupPage<MyServicesDisclaimerPopupViewModel>
    {
        public MyServicesDisclaimerPopup(MyServicesDisclaimerPopupViewModel vm) : base(vm)
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Called after base.OnAppearing, so the page's own appearing handling finishes first.
            ViewModel.OnAppearing();
        }
    }
}
