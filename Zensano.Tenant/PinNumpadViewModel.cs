using System;
using System.Threading.Tasks;
using Zensano.Tenant.Domain;

namespace Zensano.Tenant
{
    /// <summary>
    /// EnteredPin starts as an empty string rather than null, so its Length can be read before the
    /// first digit without a null check.
    /// </summary>
    public class PinNumpadViewModel
    {
        // Action used when a digit is entered.
        public readonly System.Func<Task> OnDigitEntered;
        // Action used when a digit is removed.
        public readonly System.Func<Task> OnDigitRemoved;
        // Action used when the pin entry is complete.
        public readonly System.Func<Task> OnPinEntered;

        // The enered pin.
        public string EnteredPin { get; set; }

        // Initializes the view model with the inputted callbacks.
        public PinNumpadViewModel(Func<Task> onDigitEntered, Func<Task> onDigitRemoved, Func<Task> onPinEntered)
        {
            OnDigitEntered = onDigitEntered;
            OnDigitRemoved = onDigitRemoved;
            OnPinEntered = onPinEntered;
            EnteredPin = string.Empty;
        }
    }
}
