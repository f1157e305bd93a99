/*
 * Shows a page bound to the PIN view model and, on Android, adds bottom padding each time it
 * appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class PinPage : BindableNavigablePage<BasePinViewModel>
    {
        public PinPage(BasePinViewModel vm) : base(vm)
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Android gets a 50-unit bottom inset; other platforms keep their existing padding.
            if (Device.RuntimePlatform == Device.Android)
                Padding = new Thickness(0, 0, 0, 50);

            base.OnAppearing();
        }
    }
}
