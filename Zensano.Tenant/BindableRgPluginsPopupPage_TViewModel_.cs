/*
 * Generic Rg.Plugins.Popup page that keeps the given view model and makes it the BindingContext.
 * The parameterless constructor sets neither.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BindableRgPluginsPopupPage<TViewModel> : BindableRgPluginsPopupPage where TViewModel : BaseViewModel
    {
        protected TViewModel ViewModel { get; private set; }

        public BindableRgPluginsPopupPage(TViewModel vm)
        {
            ViewModel = vm;
            BindingContext = ViewModel;
        }

        public BindableRgPluginsPopupPage() { }
    }
}
