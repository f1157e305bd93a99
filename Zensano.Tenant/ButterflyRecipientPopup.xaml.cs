/*
 * Popup page with compiled XAML that passes the given view model to its bindable popup base class.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButterflyRecipientPopup : BindablePopupPage<ButterflyKeychainCreateViewModel>
    {
        public ButterflyRecipientPopup(ButterflyKeychainCreateViewModel args) : base(args)
        {
            // Builds the controls declared in this page's XAML.
            InitializeComponent();
        }
    }
}
