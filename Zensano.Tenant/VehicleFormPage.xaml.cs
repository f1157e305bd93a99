/*
 * A XAML-compiled page for a vehicle form that passes its view model to the base page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleFormPage : BindableNavigablePage<BaseVehicleViewModel>
    {
        #region  - - - - - - Fields & Properties - - - - - -

        #endregion


        #region   - - - - - - Constructors & Destructors - - - - - -
        public VehicleFormPage(BaseVehicleViewModel vm) : base(vm)
        {
            // Builds the controls declared in the paired XAML, after the base constructor has
            // received the view model.
            this.InitializeComponent();
        }
        #endregion


    }
}
