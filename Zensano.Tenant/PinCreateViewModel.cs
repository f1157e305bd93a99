/*
 * Runs PIN creation as two entries on one screen. The first PIN is kept in _enteredPin and the
 * input is cleared. The second entry is then checked by ValidateConfirmPinAsync before
 * CreatePinAsync runs. SetMessages picks the prompt according to whether a first PIN is stored.
 */
using System.Threading.Tasks;
using Zensano.Tenant.Domain;

namespace Zensano.Tenant
{
    public class PinCreateViewModel : BasePinViewModel
    {
        public PinCreateViewModel(IPinViewModelFacade pinViewModelFacade) : base(pinViewModelFacade)
        {
        }

        protected override Task OnInitAsync()
        {
            SetMessages();
            return Task.CompletedTask;
        }

        protected override async Task OnPinEntered()
        {
            // A stored first PIN means this entry is the confirmation; if the check returns false,
            // no PIN is created and the screen is left as it is.
            if (!string.IsNullOrEmpty(_enteredPin))
            {
                if (!await ValidateConfirmPinAsync())
                {
                    return;
                }

                await CreatePinAsync(false);
            }
            else
            {
                _enteredPin = PinString;
                // Waits 100 ms before the input is cleared and the confirm prompt replaces the
                // greeting.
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
                return;
            }

            BigText = GetGreeting();
            NormalText = LocalizedString("YouSuccesfullyAuthorizedYourAccount") + "\n " + LocalizedString("PleaseSetupFourDigitPIN");
        }
    }
}
