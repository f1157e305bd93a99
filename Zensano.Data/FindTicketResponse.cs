/*
 * Closes BaseResponse over TicketShortDto, the short form of a ticket.
 */
namespace Zensano.Data
{
    public class FindTicketResponse : BaseResponse<TicketShortDto>
    {
    }
}
