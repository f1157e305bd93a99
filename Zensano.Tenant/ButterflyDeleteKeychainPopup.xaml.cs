/*
 * Popup page that passes its view model to the base popup class, then builds the layout declared
 * in its paired XAML.
 */
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButterflyDeleteKeychainPopup : BindablePopupPage<ButterflyVirtualKeysViewModel>
    {
        #region - Constructors -
        public ButterflyDeleteKeychainPopup(ButterflyVirtualKeysViewModel args) : base(args)
        {
            // Creates the controls from that XAML, which the attribute above compiles at build
            // time.
            InitializeComponent();
        }
        #endregion
    }
}
