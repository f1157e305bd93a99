/*
 * Event categories; All is the first member and therefore the enum's default value, zero.
 */
namespace Zensano.Tenant.Domain
{
    public enum EventType
    {
        All,
        Upcoming,
        Past,
        Attending,
        InvitationFromManager,
        Paid,
        Free,
        ParkingConferenceRequest,
        Tickets
    }
}
