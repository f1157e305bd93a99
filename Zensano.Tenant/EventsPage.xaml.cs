/*
 * Page whose XAML is compiled at build time and whose view model arrives through its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsPage : BindableNavigablePage<EventsViewModel>
    {
        public EventsPage(EventsViewModel vm)
            : base(vm)
        {
            // Builds the XAML layout, which C# runs only after the base constructor has received
            // the view model.
            InitializeComponent();
        }
    }
}
