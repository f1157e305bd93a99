/*
 * Holds rent ledger data. RentTransactionDto is one dated transaction with its charge, payment,
 * totals and balance, plus charge code details. TenantBalanceRest splits the amount owed into
 * current due and past due decimals.
 */
using System;

namespace Zensano.Data
{
    public class RentTransactionDto
    {
        public decimal Balance { get; set; }

        public decimal Charge { get; set; }

        public string ChargeCode { get; set; }

        public string ChargeCodeDescription { get; set; }

        public string CheckNumber { get; set; }

        public DateTime Date { get; set; }

        public string Description { get; set; }

        public string Name { get; set; }

        public decimal Payment { get; set; }

        public decimal TotalCharge { get; set; }

        public decimal TotalPayment { get; set; }
    }

    public class TenantBalanceRest
    {
        public decimal CurrentDue { get; set; }

        public decimal PastDue { get; set; }
    }
}
