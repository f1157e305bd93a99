/*
 * Holds registration state in one lazily created shared instance: a PIN string and a phone number
 * validation result. Clear resets both to null.
 */
using Zensano.Data;

namespace Zensano.Tenant.Domain
{
    public class RegistrationManager : IRegistrationManager
    {
        private static RegistrationManager _instance;
        public static RegistrationManager Instance
        {
            get
            {
                // The instance is created on first access, and the private constructor makes every
                // caller share it.
                if (_instance == null)
                    _instance = new RegistrationManager();
                return _instance;
            }
        }
        private RegistrationManager()
        {
        }
        /// <summary>
        /// Only code inside the class can set this value, and Clear is the only shown way to change
        /// it.
        /// </summary>
        public string PinToValidate { get; private set; }
        public PhoneNumberValidationResultDto PhoneNumberValidationResult { get; set; }
        /// <summary>
        /// Always returns true after nulling both values.
        /// </summary>
        public bool Clear()
        {
            PhoneNumberValidationResult = null;
            PinToValidate = null;
            return true;
        }
    }
}
