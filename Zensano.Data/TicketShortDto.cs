/*
 * Short form of a ticket that adds an optional appointment date and a flag for whether one is set,
 * but carries no category or files.
 */
using System;

namespace Zensano.Data
{
    public class TicketShortDto
    {
        public DateTime? AppointmentDate { get; set; }

        public bool AppointmentIsSet { get; set; }

        public string Complaint { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateUpdated { get; set; }

        public Guid Id { get; set; }

        public Guid StatusId { get; set; }

        public string Subject { get; set; }

        public int TicketNumber { get; set; }

        public string UnitName { get; set; }
    }
}
