/*
 * Detailed view of a ticket, adding category fields and the ids of attached file entries.
 * TicketFileEntryIds is null unless something assigns it.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Tenant.Domain
{
    public class TicketDetails
    {
        public string CategoryAbrv { get; set; }
        public string CategoryName { get; set; }
        public string Complaint { get; set; }
        public DateTime DateCreated { get; set; }
        public Guid Id { get; set; }
        public Guid StatusId { get; set; }
        public string Subject { get; set; }
        public IEnumerable<Guid> TicketFileEntryIds { get; set; }
        public int TicketNumber { get; set; }
        public string UnitName { get; set; }
    }
}
