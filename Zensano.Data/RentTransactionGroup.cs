/*
 * Turns RentTransactionDto rows into RentTransaction values and groups them for a rent history.
 * Each RentTransaction decides whether it is a payment or a charge, and a group reads those
 * decisions to pick its own type, total and date. RentTransactionList holds the groups and a
 * current-month group that may be null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zensano.Data
{
    public class RentTransactionList
    {
        public IEnumerable<RentTransactionGroup> GroupedRentTransactions { get; set; } = new List<RentTransactionGroup>();

        public RentTransactionGroup ThisMonth { get; set; }
    }

    /// <summary>
    /// Year and month only. A charge group turns them into the first day of that month, so a Month
    /// outside 1 to 12 makes DateTime throw.
    /// </summary>
    public class RentDate
    {
        public RentDate(int year, int month)
        {
            Year = year;
            Month = month;
        }

        public int Month { get; }

        public int Year { get; }
    }

    /// <summary>
    /// The transactions of one month, or one payment: payments only make a payment group, anything else a charge group.
    /// A charge group is dated the first of its month and totals its charges; a payment group is dated and totalled by its payments.
    /// </summary>
    public class RentTransactionGroup
    {
        public RentTransactionGroup(RentDate date, IEnumerable<RentTransactionDto> transactions)
        {
            RentTransactions = (transactions ?? Enumerable.Empty<RentTransactionDto>()).Select(dto => new RentTransaction(dto)).ToList();
            // A null or empty list becomes a charge group, because Any is false.
            TransactionType = RentTransactions.Any() && RentTransactions.All(t => t.TransactionType == RentTransactionType.Payment)
                ? RentTransactionType.Payment
                : RentTransactionType.Charge;
            // In a month with a charge of 1200 and a payment of 200, the group is a charge group
            // totalling 1200; the payment is listed but not counted.
            TotalAmount = RentTransactions.Where(t => t.TransactionType == TransactionType).Sum(t => t.Amount);
            // A payment group ignores date. An empty group never reaches Max, because it is always
            // a charge group.
            GroupedDate = TransactionType == RentTransactionType.Payment
                ? RentTransactions.Max(t => t.Date)
                : new DateTime(date.Year, date.Month, 1);
        }

        public DateTime GroupedDate { get; }

        public IEnumerable<RentTransaction> RentTransactions { get; }

        public decimal TotalAmount { get; }

        public RentTransactionType TransactionType { get; }
    }

    public class RentTransaction
    {
        public RentTransaction(RentTransactionDto dto)
        {
            Date = dto.Date;
            // Any nonzero Payment marks a payment, even a negative one, and Charge is then
            // ignored. Payment 0 with Charge 950 gives a charge of 950.
            TransactionType = dto.Payment != 0 ? RentTransactionType.Payment : RentTransactionType.Charge;
            Amount = TransactionType == RentTransactionType.Payment ? dto.Payment : dto.Charge;
            ChargeCode = dto.ChargeCode;
            ChargeCodeDescription = dto.ChargeCodeDescription;
        }

        public decimal Amount { get; }

        public string ChargeCode { get; }

        public string ChargeCodeDescription { get; }

        public DateTime Date { get; }

        public RentTransactionType TransactionType { get; }
    }

    public enum RentTransactionType
    {
        Charge,
        Payment
    }
}
