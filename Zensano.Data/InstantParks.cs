/*
 * Holds Instant Park pricing and reservation input. InstantParkConfig exposes four per-day prices
 * plus a start hour and property tax, and SortedPrices gathers those prices in a fixed order from
 * the longest period to the shortest. CreateTenantInstantParkReservationArgs bundles an invoice, a
 * reservation, vehicle ids and decimal total and tax amounts.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class CreateTenantInstantParkReservationArgs
    {
        public TenantInstantParkInvoice TenantInstantParkInvoice { get; set; }        
        public TenantInstantParkReservation TenantInstantParkReservation { get; set; }        
        public IEnumerable<Guid> VehicleIds { get; set; }        
        public decimal TotalAmount { get; set; }        
        public decimal TaxAmount { get; set; }
    }

    public class InstantParkConfig
    {
        private IEnumerable<InstantParkPrice> _sortedPrices;
        
        public InstantParkPrice DailyPerDay { get; set; }        
        public InstantParkPrice WeeklyPerDay { get; set; }        
        public InstantParkPrice MonthlyPerDay { get; set; }        
        public InstantParkPrice BiweeklyPerDay { get; set; }        
        public int StartHour { get; set; }
        public decimal PropertyTax { get; set; }
        
        public IEnumerable<InstantParkPrice> SortedPrices
        {
            get
            {
                // The array is built on the first read and cached, so every later read returns the
                // same array in the order monthly, biweekly, weekly, daily. The order is fixed,
                // not computed from Price. A price property replaced after that first read does
                // not show up, and an unset price appears as a null entry.
                _sortedPrices ??= new[]
                {
                    MonthlyPerDay,
                    BiweeklyPerDay,
                    WeeklyPerDay,
                    DailyPerDay,
                };

                return _sortedPrices;
            }
        }
    }

    public class InstantParkPrice
    {        
        public string Name { get; set; }        
        public decimal Price { get; set; }
        public Guid TenantInstantParkPriceTypeId { get; set; }
    }
}
