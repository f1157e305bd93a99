/*
 * Lease record for a tenant. Dates and term are kept as strings, so nothing here parses them,
 * while the security amount is a decimal.
 */
namespace Zensano.Data
{
    public class Lease
    {
        public string AccountNumber { get; set; }

        public string EndDate { get; set; }

        public string LeaseID { get; set; }

        public string LeaseTerm { get; set; }

        public string OccupyDate { get; set; }

        public string PropertyName { get; set; }

        public decimal Security { get; set; }

        public string StartDate { get; set; }

        public string TenantName { get; set; }

        public bool RenewalAccepted { get; set; }
    }
}
