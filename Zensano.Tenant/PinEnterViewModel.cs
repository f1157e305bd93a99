/*
 * Handles sign-in by PIN: each entered PIN goes to LoginAsync, and the response decides between
 * proceeding, locking, a brief wrong-PIN message or an error toast. The lock flag in the user
 * context is checked before the call and again after a failed one, so a lock reported by the
 * server is acted on at once. The reset-PIN option is hidden while the view model is busy.
 */
using System.Threading.Tasks;
using Zensano.Tenant.Domain;

namespace Zensano.Tenant
{
    public class PinEnterViewModel : BasePinViewModel
    {
        public PinEnterViewModel(IPinViewModelFacade pinViewModelFacade) : base(pinViewModelFacade)
        {
        }

        public override bool IsResetPinVisible => !IsBusy;

        protected override Task OnInitAsync()
        {
            _screenStatus = ScreenStatus.EnterPin;
            SetMessages();
            return Task.CompletedTask;
        }

        protected override async Task OnPinEntered()
        {
            // A lock stored from an earlier attempt skips the login call entirely.
            if (_userContext.IsPinLocked())
            {
                await OnPinLocked();
                return;
            }

            IsBusy = true;

            var response = await _accountService.LoginAsync(PinString);

            // Success clears any stored lock and returns before PinString is reset.
            if (!response.HasError)
            {
                _userContext.SetPinLocked(false);
                await SetDefaultUserPropertyAsync();
                IsBusy = false;
                return;
            }

            // A lock is detected from either the server's message text or its Locked flag; the
            // flag set here is picked up by the IsPinLocked check below.
            if (response.ErrorMessage == "User is locked" || response.Locked)
            {
                RaisePropertyChanged(nameof(IsResetPinVisible));
                _userContext.SetPinLocked(true);
            }
            else if (response.ErrorMessage == "Wrong PIN")
            {
                _screenStatus = ScreenStatus.WrongPin;
                BigText = LocalizedString("WrongPIN");
                NormalText = string.Empty;
                // Keeps the wrong-PIN text up for 1.5 seconds, still busy, before the normal
                // prompt returns.
                await Task.Delay(1500);
                _screenStatus = ScreenStatus.EnterPin;
                SetMessages();
            }
            else
            {
                _screenStatus = ScreenStatus.none;
                RaisePropertyChanged(nameof(IsResetPinVisible));
                SetMessages();
                await _toastProvider.ShowErrorToastAsync(response.ErrorMessage);
            }

            PinString = string.Empty;

            if (_userContext.IsPinLocked())
            {
                await OnPinLocked();
            }

            IsBusy = false;
        }

        protected override void SetMessages()
        {
            // The first name is appended when there is one, so greeting G and name N give "G, N";
            // missing user info or a blank name leaves just G.
            string firstName = _userContext.GetUserInfo()?.FirstName;
            string greeting = GetGreeting();
            BigText = !string.IsNullOrWhiteSpace(firstName) ? greeting + ", " + firstName : greeting;
            NormalText = LocalizedString("PleaseEnterYourPin");
        }
    }
}
