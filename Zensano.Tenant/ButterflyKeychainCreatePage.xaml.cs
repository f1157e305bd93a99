/*
 * Builds the page around a view model, loading its XAML and then giving the recipients list an
 * item template made in code.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class ButterflyKeychainCreatePage : BindableNavigablePage<ButterflyKeychainCreateViewModel>
    {
        public ButterflyKeychainCreatePage(ButterflyKeychainCreateViewModel vm) : base(vm)
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates recipientsList from the XAML;
            // before that call the field is still null.
            BindableLayout.SetItemTemplate(recipientsList, CreateRecipientTemplate());
        }
    }
}
