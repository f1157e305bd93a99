/*
 * Page that takes its view model in the constructor and hands it to the generic navigable base
 * page.
 */
using Zensano.Tenant.Domain;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyPropetiesPage : BindableNavigablePage<MyPropertiesViewModel>
    {
        public MyPropetiesPage(MyPropertiesViewModel vm) : base(vm)
        {
            // Builds the XAML controls once the base constructor has received the view model.
            InitializeComponent();
        }
    }
}
