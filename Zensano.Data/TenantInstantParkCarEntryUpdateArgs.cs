/*
 * Update arguments for a parked car entry: a Guid id, licence plate and description.
 */
using System;

namespace Zensano.Data
{
    public class TenantInstantParkCarEntryUpdateArgs
    {
        public string Description { get; set; }
        public Guid Id { get; set; }
        public string LicencePlate { get; set; }
    }
}
