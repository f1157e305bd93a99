/*
 * Wraps one rent transaction group for display. The constructor copies the group's transactions
 * into bindable items and marks the final one. It also works out the status, paid flag, amount and
 * date strings once from the group. Month is different: it is rebuilt from the group's date each
 * time it is read.
 */
using Zensano.Data;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Modules.Rent;
using Zensano.Tenant.Mobile.Core;
using System.Linq;

namespace Zensano.Tenant
{
    public class BindableRentTransactionGroup : BaseViewModel
    {
        private string _month;
        private ObservableCollectionFast<BindableRentTransaction> _rentTransactions;

        public BindableRentTransactionGroup(RentTransactionGroup group)
        {
            RentTransactions = new ObservableCollectionFast<BindableRentTransaction>();
            RentTransactionGroup = group;
            // The null-conditional check means a null or empty transaction list leaves the
            // collection empty instead of throwing.
            if (group.RentTransactions?.Any() == true)
            {
                RentTransactions.AddRange(group.RentTransactions.Select(p => new BindableRentTransaction(p)));
            }
            // Only the final item is flagged. For example, with three transactions only index 2
            // gets IsLast set.
            if (RentTransactions.Count > 0)
            {
                RentTransactions[RentTransactions.Count - 1].IsLast = true;
            }
            RaisePropertyChanged(nameof(RentTransactions));

            var cultureInfo = ResourceLoader.Instance.GetCultureInfo();

            // Any transaction type other than Charge is shown as a paid payment.
            if(group.TransactionType == RentTransactionType.Charge)
            {
                IsPaid = false;
                Status = "Charges"; 
            }
            else
            {
                IsPaid = true;
                Status = "Payment";
            }

            Amount = group.TotalAmount.FormatUSCurrency();
            // The culture from ResourceLoader controls the month name, and "dd" pads single-digit
            // days to two digits.
            FormattedDueDateTime = group.GroupedDate.ToString("MMMM dd, yyyy",cultureInfo);
            FormattedDueDateTime2 = group.GroupedDate.ToString("MMMM, yyyy", cultureInfo);
        }

        public RentTransactionGroup RentTransactionGroup { get; set; }

        public string Amount { get; set; }

        public string DueDate { get; set; }

        public System.DateTime DueDatetime { get; set; }
        public string FormattedDueDateTime { get; set; }
        public string FormattedDueDateTime2 { get; set; }

        public bool IsPaid { get; set; }

        [LocalizedString]
        public string Month
        {
            get
            {
                var cultureInfo = ResourceLoader.Instance.GetCultureInfo();
                // Only the month name uses the resource culture. The year takes the
                // interpolation's default formatting.
                return $"{RentTransactionGroup.GroupedDate.ToString("MMMM", cultureInfo)}, {RentTransactionGroup.GroupedDate:yyyy}";
            }
            set { SetProperty(ref _month, value); }
        }

        public string PaidDate { get; set; }

        public string PaymentURL { get; set; }

        public ObservableCollectionFast<BindableRentTransaction> RentTransactions
        {
            get => _rentTransactions;
            set { SetProperty(ref _rentTransactions, value); }
        }

        public string Status { get; set; }
    }
}
