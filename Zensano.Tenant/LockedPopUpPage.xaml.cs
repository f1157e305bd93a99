using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockedPopUpPage : BindableRgPluginsPopupPage<BasePinViewModel>
    {
        public LockedPopUpPage(BasePinViewModel vm) : base(vm)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so together with the background
        /// override the popup can only be closed from code.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        // Invoked when background is clicked
        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want to close this popup page when a background of the popup page is clicked
            return false;
        }
    }
}
