/*
 * Code-behind that pairs a XAML layout, compiled at build time, with a view typed to
 * NavBarViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavBarView : BindableContentView<NavBarViewModel>
    {
        public NavBarView()
        {
            // Builds the controls declared in the paired XAML; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
