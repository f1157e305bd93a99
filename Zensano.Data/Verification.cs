/*
 * Request models for a verification keyed by VerificationId: confirming a code, resending it by
 * cell phone or email, and registering with a PIN, plus two result enums.
 */
using System;

namespace Zensano.Data
{
    public class UnitDto
    {
        public string Name { get; set; }
    }

    public class RegisterUserModel
    {
        public string Pin { get; set; }

        public Guid VerificationId { get; set; }
    }

    public class ResendMfaCodeModel
    {
        public VerificationMessageType MessageRoute { get; set; }

        public Guid VerificationId { get; set; }
    }

    public class ConfirmPhoneNumberModel
    {
        public string MfaCode { get; set; }

        public Guid VerificationId { get; set; }
    }

    public enum VerificationMessageType
    {
        cellPhone,
        Email
    }

    public enum ValidationResult
    {
        /// <summary>
        /// Invalid is 0, so an unset ValidationResult reads as Invalid, just as an unset
        /// ConfirmationStatus reads as Failed.
        /// </summary>
        Invalid,
        Valid
    }

    public enum ConfirmationStatus
    {
        Failed,
        Success
    }
}
