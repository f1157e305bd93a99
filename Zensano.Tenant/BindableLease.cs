/*
 * Turns a Lease into display values and works out the expiry banner. LeaseExipiring and
 * LeaseExpirationMessage come from RenewalAccepted and EndDate, compared against the device's
 * local time.
 */
using System;
using Zensano.Data;

namespace Zensano.Tenant
{
    public class BindableLease : BaseViewModel
    {
        private string _leaseExpirationMessage;
        private bool _leaseExpiring;
        private string _leaseID;
        private string _propertyName;

        public BindableLease(Lease domain)
        {
            LeaseID = domain.LeaseID;
            PropertyName = domain.PropertyName;
            TennantName = domain.TenantName;
            PropertyName = domain.PropertyName;

            AccountNumber = domain.AccountNumber;
            LeaseTerm = domain.LeaseTerm;
            // The value's default string form gets a dollar-sign prefix, so 1500 becomes "$1500".
            Security = $"${domain.Security}";
            OccupyDate = domain.OccupyDate;
            
            StartDate = domain.StartDate;
            EndDate = domain.EndDate;

            RenewalAccepted = domain.RenewalAccepted;

            // EndDate must be in "MM/dd/yyyy" form, because any other form makes ParseExact throw.
            // A null EndDate becomes DateTime.MinValue, which is never in the future.
            DateTime leaseEndDate = EndDate is null ? DateTime.MinValue : DateTime.ParseExact(EndDate, "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);

            // An accepted renewal shows the acceptance text only while the end date lies ahead. In
            // that case LeaseExipiring stays false.
            if (domain?.RenewalAccepted is true && leaseEndDate > DateTime.Now)
            {
                LeaseExpirationMessage = LocalizedString("LeaseRenewalAccepted");

            }
            else if (domain?.EndDate is not null)
            {
                TimeSpan leaseEnds = leaseEndDate - DateTime.Now;
                // The cast truncates toward zero. With 90.7 days left the value is 90, the flag is
                // set and the message shows 90. With 0.4 days left the value is 0 and the message
                // is LeaseExpired. With more than 120 days left there is no message and the flag
                // stays false.
                DaysToExpiration = (int)leaseEnds.TotalDays;
                if (DaysToExpiration <= 120)
                {
                    LeaseExipiring = true;
                    LeaseExpirationMessage = DaysToExpiration > 0 ? $"{LocalizedString("YourLeaseWillExpire")} {DaysToExpiration} {LocalizedString("DaysExpire")}" : LocalizedString("LeaseExpired");
                }
            }
            else
            {
                // Reached when there is no end date, even if a renewal was accepted.
                LeaseExipiring = true;
                LeaseExpirationMessage = "N/A";
            }

            
        }
        public string AccountNumber { get; set; }
        public int DaysToExpiration { get; set; }
        public string EndDate { get; set; }
        public bool LeaseExipiring
        {
            get => _leaseExpiring;
            set => SetProperty(ref _leaseExpiring, value);
        }

        public string LeaseExpirationMessage
        {
            get => _leaseExpirationMessage;
            set => SetProperty(ref _leaseExpirationMessage, value);
        }

        public string LeaseID
        {
            get => _leaseID;
            set => SetProperty(ref _leaseID, value);
        }

        public string LeaseTerm { get; set; }
        public string OccupyDate { get; set; }
        public string PropertyName
        {
            get => _propertyName;
            set => SetProperty(ref _propertyName, value);
        }
        public string Security { get; set; }
        public string StartDate { get; set; }
        public bool RenewalAccepted { get; set; }
        public string TennantName { get; set; }
        public string Unit { get; set; }
    }
}
