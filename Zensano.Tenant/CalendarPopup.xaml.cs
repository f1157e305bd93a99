/*
 * Popup page that hands its view model to the base constructor and notifies it when shown.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPopup : BindableRgPluginsPopupPage<CalendarViewModel>
    {
        public CalendarPopup(CalendarViewModel vm) : base(vm)
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Called after the base appearing logic has run.
            ViewModel.OnAppearing();
        }
    }
}
