/*
 * Generic popup page that stores the given view model and binds it. The parameterless constructor
 * leaves both unset.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BindablePopupPage<TViewModel> : BindablePopupPage where TViewModel : BaseViewModel
    {
        protected TViewModel ViewModel { get; private set; }

        public BindablePopupPage(TViewModel vm)
        {
            ViewModel = vm;
            BindingContext = ViewModel;
        }

        public BindablePopupPage() { }
    }
}
