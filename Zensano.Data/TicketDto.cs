/*
 * Full ticket record with category, complaint, subject, unit, number and status id, along with
 * creation and update times and the ids of attached file entries. IsSuccess and Error let the same
 * object report a failed operation.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class TicketDto
    {
        public string CategoryAbrv { get; set; }

        public string CategoryName { get; set; }

        public string Complaint { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateUpdated { get; set; }

        public string Error { get; set; }

        public Guid Id { get; set; }

        public bool IsSuccess { get; set; }

        public Guid StatusId { get; set; }

        public string Subject { get; set; }

        public IEnumerable<Guid> TicketFileEntryIds { get; set; }

        public int TicketNumber { get; set; }

        public string UnitName { get; set; }
    }
}
