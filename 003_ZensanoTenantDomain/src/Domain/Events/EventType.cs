namespace Zensano.Tenant.Domain
{
    public enum EventType
    {
        All,
        Upcoming,
        Past,
        Attending,
        Paid,
        Free,
        ParkingConferenceRequest,
        Tickets
    }
}
