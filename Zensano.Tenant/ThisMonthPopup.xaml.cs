/*
 * Code-behind of a XAML popup page bound to a RentViewModel. The base constructor receives the
 * view model, and then the compiled XAML is loaded.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThisMonthPopup : BindableRgPluginsPopupPage<RentViewModel>
    {
        public ThisMonthPopup(RentViewModel vm) : base(vm)
        {
            InitializeComponent();
        }
    }
}
