/*
 * Xamarin.Forms page that hands its view model to the generic base page and, on Android only, adds
 * bottom padding each time it appears.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public partial class SelectDefaultPropertyPage : BindableNavigablePage<SelectDefaultPropertyViewModel>
    {

        public SelectDefaultPropertyPage(SelectDefaultPropertyViewModel vm) : base(vm)
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // Only the bottom edge gets 50 units; other platforms keep their existing padding.
                this.Padding = new Thickness(0, 0, 0, 50);
            }
            base.OnAppearing();
        }
    }
}
