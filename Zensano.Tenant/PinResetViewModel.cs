/*
 * Resets the PIN in two passes. The first entry is stored and the field cleared, and the second is
 * checked as a confirmation. The PIN is then created and the user context's pin lock is cleared.
 * SetMessages picks its prompts by whether a first entry is held.
 */
using System;
using System.Threading.Tasks;

namespace Zensano.Tenant
{
    public class PinResetViewModel : BasePinViewModel
    {
        public PinResetViewModel(Domain.IPinViewModelFacade pinViewModelFacade) : base(pinViewModelFacade) { }

        protected override Task OnInitAsync()
        {
            SetMessages();

            return Task.CompletedTask;
        }

        protected override async Task OnPinEntered()
        {
            // A non-empty stored PIN means the current entry is the confirmation pass.
            if (!string.IsNullOrEmpty(_enteredPin))
            {
                // If the check fails, no PIN is created and the lock state is left unchanged.
                if (!await ValidateConfirmPinAsync())
                    return;

                await CreatePinAsync(true);

                _userContext.SetPinLocked(false);
            }
            else
            {
                _enteredPin = PinString;

                await Task.Delay(100);

                PinString = string.Empty;

                SetMessages();
            }
        }

        protected override void SetMessages()
        {
            if (!string.IsNullOrEmpty(_enteredPin))
            {
                BigText = LocalizedString("WereAlmostThere");
                NormalText = LocalizedString("PleaseReenterPINToConfirm");
            }
            else
            {
                BigText = GetGreeting();
                NormalText = LocalizedString("PleaseSetupFourDigitPIN");
            }
        }
    }
}
