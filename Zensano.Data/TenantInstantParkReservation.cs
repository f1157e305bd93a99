/*
 * Instant parking reservation linking a tenant user and a property by Guid, with start and end
 * times plus creation and update timestamps.
 */
using System;

namespace Zensano.Data
{
    public class TenantInstantParkReservation
    {
        public DateTime DateCreated { get; set; }
        public DateTime DateUpdated { get; set; }
        public DateTime EndTime { get; set; }
        public Guid Id { get; set; }
        public Guid PropertyId { get; set; }
        public DateTime StartTime { get; set; }
        public Guid TenantUserId { get; set; }
    }
}
