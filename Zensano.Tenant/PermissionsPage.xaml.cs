/*
 * Xamarin.Forms page that receives its PermissionsViewModel through the constructor and passes it
 * to the base page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlFilePath("Modules\\Permissions\\PermissionsPage.xaml")]
    public partial class PermissionsPage : BindableNavigablePage<PermissionsViewModel>
    {
        public PermissionsPage(PermissionsViewModel vm) : base(vm)
        {
            // Creates the elements declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
