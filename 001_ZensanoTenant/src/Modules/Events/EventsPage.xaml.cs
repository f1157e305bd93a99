namespace Zensano.Tenant
{
    public partial class EventsPage : BindableNavigablePage<EventsViewModel>
    {
    }
}
