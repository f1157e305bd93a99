using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Zensano.Tenant.Data.Constants;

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
            this.InitializeComponent();
        }
        #endregion


    }
}
