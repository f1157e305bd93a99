/*
 * Xamarin.Forms page that hands its constructor-supplied view model to the generic base page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class UserProfilePage : BindableNavigablePage<UserProfileViewModel>
    {
        public UserProfilePage(UserProfileViewModel vm) : base(vm)
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
