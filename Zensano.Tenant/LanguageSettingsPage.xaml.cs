/*
 * Compiled XAML page that passes its view model to the base page's constructor, then builds the
 * controls defined in its XAML.
 */
using CTGrid = Zensano.Tenant.CustomizedControls.Grid;
using CTSwitch = Switch.CustomSwitch;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguageSettingsPage : BindableNavigablePage<LanguageSettingsViewModel>
    {
        public LanguageSettingsPage(LanguageSettingsViewModel vm) : base(vm)
        {
            // This runs only after the base constructor has already received the view model.
            InitializeComponent();
        }
    }
}
