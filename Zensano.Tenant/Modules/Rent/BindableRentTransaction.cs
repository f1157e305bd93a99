/*
 * Turns a RentTransaction into display strings for a rent list, and only IsLast raises change
 * notifications.
 */
using Zensano.Data;
using Zensano.Tenant.Domain;

namespace Zensano.Tenant.Modules.Rent
{
    public class BindableRentTransaction : BaseViewModel
    {
        bool isLast;

        public BindableRentTransaction(RentTransaction domain)
        {
            IsPayment = domain.TransactionType == RentTransactionType.Payment;
            Date = domain.Date.ToString("MM/dd/yyyy");
            // Payments get a leading minus sign in front of the formatted amount.
            Cost = IsPayment ? "-" + domain.Amount.FormatUSCurrency() : domain.Amount.FormatUSCurrency();
            FormattedDueDateTime = domain.Date.ToString("MMMM dd, yyyy");

            // A payment is named by its date. A charge uses its code description, or the charge
            // code when the description is empty.
            Name = IsPayment ? Date : (!string.IsNullOrEmpty(domain.ChargeCodeDescription) ? domain.ChargeCodeDescription : domain.ChargeCode);
        }

        public string Cost { get; set; } 
        public string Date { get; set; }
        public string FormattedDueDateTime { get; set; }
        public bool IsLast
        {
            get => isLast; set => SetProperty(ref isLast, value);
        }
        public bool IsPayment { get; set; }
        public string Name { get; set; }
    }
}
