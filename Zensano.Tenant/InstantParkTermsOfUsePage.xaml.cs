/*
 * Xamarin.Forms page whose layout comes from compiled XAML; it hands its view model to the generic
 * base page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstantParkTermsOfUsePage : BindableNavigablePage<InstantParkTermsOfUseViewModel>
    {
        public InstantParkTermsOfUsePage(InstantParkTermsOfUseViewModel vm) : base(vm)
        {
            // Loads the XAML-declared controls, which happens after the base constructor has
            // received the view model.
            InitializeComponent();
        }
    }
}
