/*
 * A stored car entry with an id, the owning TenantUserId, a plate, a description and timestamps.
 * The create arguments carry only the plate and the description.
 */
using System;

namespace Zensano.Data
{
    public class TenantInstantParkCarEntry
    {
        public DateTime DateCreated { get; set; }

        public DateTime DateUpdated { get; set; }

        public string Description { get; set; }

        public Guid Id { get; set; }

        public string LicensePlate { get; set; }

        public Guid TenantUserId { get; set; }
    }

    public class TenantInstantParkCarEntryCreateArgs
    {
        public string Description { get; set; }

        public string LicensePlate { get; set; }
    }
}
