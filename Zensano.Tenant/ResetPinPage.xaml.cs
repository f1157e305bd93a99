/*
 * Xamarin.Forms page built from compiled XAML, passing the caller's view model to its base page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPinPage : BindableNavigablePage<ResetPinViewModel>
    {
        public ResetPinPage(ResetPinViewModel vm) : base(vm)
        {
            // Builds the XAML-declared controls after the base constructor has run.
            InitializeComponent();
        }
    }
}
