
/*
 * Xamarin.Forms page that hands its view model to the base page, then loads its XAML layout.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public partial class LogOutPage : BindableNavigablePage<LogOutViewModel>
    {
        public LogOutPage(LogOutViewModel vm) : base(vm)
        {
            InitializeComponent();
        }
    }
}
