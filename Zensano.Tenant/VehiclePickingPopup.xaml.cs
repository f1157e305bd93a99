/*
 * Popup page that passes its view model to the base page, builds its compiled XAML layout, and
 * forwards each appearance to that view model.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehiclePickingPopup : BindableRgPluginsPopupPage<VehiclePickingPopupViewModel>
    {
        public VehiclePickingPopup(VehiclePickingPopupViewModel vm) : base(vm)
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Called after the base handler, so the view model's appearing logic runs once the
            // page's own appearing work is done.
            ViewModel.OnAppearing();
        }
    }
}
