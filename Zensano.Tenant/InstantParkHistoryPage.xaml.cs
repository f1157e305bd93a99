/*
 * Xamarin.Forms page whose constructor passes the supplied view model to its generic base page,
 * then builds the controls declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class InstantParkHistoryPage : BindableNavigablePage<InstantParkHistoryViewModel>
    {
        public InstantParkHistoryPage(InstantParkHistoryViewModel vm) : base(vm)
        {
            InitializeComponent();
        }
    }
}
