/*
 * Carries rent payment details: nullable amounts due and to pay, tenant names, external property
 * and tenant ids, a payment username and password, and a return URL. IsSuccess, Error and an SSO
 * credentials error type report any failure.
 */
using Zensano.Data.Enum;

namespace Zensano.Data
{
    public class RentInfo
    {
        public decimal? AmountDue { get; set; }

        public decimal? AmountToPay { get; set; }

        public string CommunityType { get; set; }

        public string Error { get; set; }

        public SsoCredentialsErrorResponseType ErrorType { get; set; }

        public string FirstName { get; set; }

        public bool IsSuccess { get; set; }

        public string LastName { get; set; }

        public string PropertyExternalId { get; set; }

        public string RentPaymentPassword { get; set; }

        public string RentPaymentUsername { get; set; }

        public string ReturnUrl { get; set; }
        public string TenantExternalId { get; set; }
    }
}
