namespace Zensano.Tenant
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsPage : BindableNavigablePage<EventsViewModel>
    {
    }
}
