/*
 * Builds the registration welcome page from its XAML, passing the given view model to the base
 * page.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public partial class RegistrationWelcomePage : BindableNavigablePage<RegistrationWelcomeViewModel>
    {
        public RegistrationWelcomePage(RegistrationWelcomeViewModel vm) : base(vm)
        {
            // Loads the XAML layout after the base constructor has received the view model.
            InitializeComponent();
        }
    }
}
