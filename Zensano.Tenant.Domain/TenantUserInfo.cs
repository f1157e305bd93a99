/*
 * Tenant record returned by the tenant-data verification lookup. Its Id is what AccountService
 * stores as the login, and it also carries login-attempt counters and partial contact details.
 */
namespace Zensano.Tenant.Domain
{
    public class TenantUserInfo
    {
        public bool Active { get; set; }
        public string FirstName { get; set; }
        public System.Guid Id { get; set; }
        public int InvalidLoginCount { get; set; }
        public string LastName { get; set; }
        public bool Locked { get; set; }
        public int MaxInvalidLoginAttempts { get; set; }
        public string PhoneNumberLastDigits { get; set; }
        public System.Guid PhoneVerificationId { get; set; }
        public string ObfuscatedEmail { get; set; }

    }
}
