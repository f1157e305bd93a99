/*
 * Loads the compiled XAML layout, then binds the view to a HomePageViewModel resolved from the DI
 * container.
 */
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BalancePartialPage : BindableContentView<HomePageViewModel>
    {
        public BalancePartialPage()
        {
            InitializeComponent();

            ViewModel = DIContainer.Instance.Resolve<HomePageViewModel>();
        }
    }
}
