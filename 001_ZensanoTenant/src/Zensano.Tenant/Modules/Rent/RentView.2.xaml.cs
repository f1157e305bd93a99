using Xamarin.Forms;

namespace Zensano.Tenant
{
    public partial class RentView : BindableContentView<RentViewModel>
    {
    }
}
