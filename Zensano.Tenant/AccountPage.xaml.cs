/*
 * Code-behind for a XAML page that takes its view model from the caller and passes it to the base
 * page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountPage : BindableNavigablePage<AccountViewModel>
    {
        public AccountPage(AccountViewModel vm) : base(vm)
        {
            // Builds the controls declared in the XAML, which is compiled at build time; this runs
            // after the base constructor has received the view model.
            InitializeComponent();
        }
    }
}
