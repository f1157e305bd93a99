/*
 * Defines the data shapes used for sign-in, registration and phone number verification.
 * LoginResultDto binds snake_case JSON fields through Newtonsoft JsonProperty names, while the
 * other classes rely on their property names matching the payload. UserInfoDto is the only type
 * with behaviour: GetInitials derives a short display label from the trimmed first and last names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zensano.Data
{
    public class InvalidUserLoginCredentials
    {
        public string CellPhone { get; set; }

        public string Description { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public long Group_id { get; set; }

        public string LastName { get; set; }

        public int Priority { get; set; }

        public string PropertyName { get; set; }

        public int Status { get; set; }

        public string Subject { get; set; }
    }

    public class LoginResultDto
    {
        /// <summary>
        /// Deserialisation matches these attribute strings rather than the property names, so only
        /// the strings must follow the JSON keys.
        /// </summary>
        [JsonProperty("error")]
        public string LoginError { get; set; }

        [JsonProperty("error_description")]
        public string LoginErrorDescription { get; set; }

        [JsonProperty("access_token")]
        public string Token { get; set; }
    }

    public class RegisterUserResponseModel
    {
        public string Token { get; set; }

        public string UserName { get; set; }
    }

    public class UserInfoDto
    {
        public string CellPhone { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string Image { get; set; }

        public string LastName { get; set; }

        public List<Guid> TenantIds { get; set; }

        public Guid TenantUserId { get; set; }

        public DateTime? TenantLastPaymentDate { get; set; }

        public bool ShowServicesDisclaimer { get; set; }

        /// <summary>
        /// Builds initials from the trimmed names and keeps the case as entered. With both names it
        /// returns the first letter of each, so first "anna" and last " Berg " give "aB". With only
        /// one name it returns up to that name's first two characters, so last "Smith" gives "Sm"
        /// and first "X" gives "X". When both names are null or blank it returns null.
        /// </summary>
        public string GetInitials()
        {
            var first = FirstName?.Trim();
            var last = LastName?.Trim();
            var firstNotEmpty = !string.IsNullOrEmpty(first);
            var lastNotEmpty = !string.IsNullOrEmpty(last);

            // First() here is LINQ over the string's characters, and both names are known to be
            // non-empty at this point, so it cannot throw.
            if (firstNotEmpty && lastNotEmpty)
                return string.Format("{0}{1}", first.First(), last.First());
            else if (lastNotEmpty)
                return last.Substring(0, Math.Min(last.Length, 2));
            else if (firstNotEmpty)
                return first.Substring(0, Math.Min(first.Length, 2));

            return null;
        }
    }

    public class PhoneNumberConfirmationResultDto
    {
        public ConfirmationStatus ConfirmationStatus { get; set; }

        public string TenantFirstName { get; set; }

        public bool UserExists { get; set; }
    }

    public class PhoneNumberResendResultModel
    {
        public Guid? VerificationId { get; set; }
    }

    public class PhoneNumberValidationResultDto
    {
        public string PhoneNumberLastFourDigits { get; set; }

        public ValidationResult ValidationResult { get; set; }

        public Guid? VerificationId { get; set; }
        public string ObfuscatedEmail { get; set; } = null;
    }

    public class UserLoginResponse
    {
        public bool Active { get; set; }

        public int ConsecutiveInvalidAttemptCount { get; set; }

        public string ErrorMessage { get; set; }

        public bool HasError { get; set; }

        public bool IsUnknownError { get; set; }

        public bool Locked { get; set; }

        public int MaxConsecutiveInvalidAttempts { get; set; }

        public Guid? TenantUserId { get; set; }

        public string Token { get; set; }

        public string UserName { get; set; }
    }
}
