/*
 * Shows a popup bound to the ButterflyKeychainCreateViewModel it is given, with its layout
 * compiled from XAML.
 */
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButterflyDeleteRecipientPopup : BindablePopupPage<ButterflyKeychainCreateViewModel>
    {

        #region Constructors

        public ButterflyDeleteRecipientPopup(ButterflyKeychainCreateViewModel vm) : base(vm)
        {
            // Builds the controls declared in the matching XAML file.
            InitializeComponent();
        }

        #endregion
    }
}
