/*
 * A compiled-XAML page that takes its EditPermissionsViewModel through the constructor and passes
 * it to the generic base page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Zensano.Tenant;
using Zensano.Tenant.Mobile.Core;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditPermissionsPage : BindableNavigablePage<EditPermissionsViewModel>
    {
        public EditPermissionsPage(EditPermissionsViewModel vm)
            : base(vm)
        {
            // Builds the controls declared in the page's XAML; the base constructor has already
            // received the view model by now.
            InitializeComponent();
        }
    }
}
