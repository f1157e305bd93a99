/*
 * Immutable wrapper for a ticket status type that is set once through the constructor.
 */
namespace Zensano.Tenant.Domain
{
    public class TicketStatusValue
    {
        public TicketStatusValue(TicketStatusValueType type)
        {
            Type = type;
        }

        public TicketStatusValueType Type { get; }
    }
}
