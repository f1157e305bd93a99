/*
 * Page whose XAML is compiled at build time and whose view model comes through its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestPage : BindableNavigablePage<TestPageViewModel>
    {
        public TestPage(TestPageViewModel vm)
            : base(vm)
        {
            // Builds the XAML controls once the base constructor has received the view model.
            InitializeComponent();
        }
    }
}
