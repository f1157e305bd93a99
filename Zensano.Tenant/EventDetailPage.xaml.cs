/*
 * Xamarin.Forms event detail page whose constructor passes its EventDetailViewModel to the
 * BindableNavigablePage base and then loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventDetailPage : BindableNavigablePage<EventDetailViewModel>
    {

        public EventDetailPage(EventDetailViewModel vm) : base(vm)
        {
            // Builds the controls declared in this page's XAML, which runs after the base
            // constructor has received the view model.
            InitializeComponent();
        }
    }
}
