/*
 * Pairs an instant parking invoice with the Guid of its reservation.
 */
using System;

namespace Zensano.Data
{
    public class TenantInstantParkInvoiceArgs
    {
        public TenantInstantParkInvoice TenantInstantParkInvoice { get; set; }
        public Guid TenantInstantParkReservationId { get; set; }
    }
}
