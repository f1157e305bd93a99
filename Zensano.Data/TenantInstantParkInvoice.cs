/*
 * Invoice details kept as strings, including amount and tax, plus the Guid of a price type.
 */
using System;

namespace Zensano.Data
{
    public class TenantInstantParkInvoice
    {
        public string Amount { get; set; }
        public string PaymentMethod { get; set; }
        public string Tax { get; set; }
        public string TimePeriodType { get; set; }
        public Guid PriceTypeId { get; set; }
    }
}
