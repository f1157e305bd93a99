/*
 * Shared base for PIN screens. It holds the typed digits and calls the subclass's OnPinEntered
 * once four are entered. It also sends locked, forgotten-PIN and created-PIN outcomes to the right
 * page. Subclasses supply OnInitAsync, OnPinEntered and SetMessages and share _enteredPin and
 * _screenStatus with this class. OnAppearing clears the PIN before OnInitAsync runs. After a
 * successful CreatePinAsync, SetDefaultUserPropertyAsync picks the property and shows the home
 * page. A lock invalidates the login and makes the user-information screen the new main page.
 */
using Autofac;
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public abstract class BasePinViewModel : BaseViewModel
    {
        #region Fields

        private readonly IBroadcastService _broadcastService;
        protected readonly IAccountService _accountService;
        protected readonly ILookupPropertyService _lookupPropertyService;
        protected readonly IPropertyService _propertyService;
        protected readonly IRegistrationManager _registrationManager;
        protected readonly IToastProvider _toastProvider;
        protected readonly IUserContext _userContext;
        protected readonly IUserService _userService;
        /// <summary>
        /// Earlier PIN entry that ValidateConfirmPinAsync compares with PinString and that
        /// CreatePinAsync sends to the user service.
        /// </summary>
        protected string _enteredPin;
        /// <summary>
        /// PinChanged only checks for Locked here, and OnPinLocked is what sets that value.
        /// </summary>
        protected ScreenStatus _screenStatus;

        #endregion

        #region Bindable Properties

        private string _bigText;
        [LocalizedString]
        public string BigText
        {
            get => _bigText;
            set => SetProperty(ref _bigText, value);
        }

        
        public ICommand ForgotPinCommand { get; }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                SetProperty(ref _isBusy, value);
                // Raised together with IsBusy because overrides of IsResetPinVisible can depend on
                // the busy state.
                RaisePropertyChanged(nameof(IsResetPinVisible));
            }
        }

        public virtual bool IsResetPinVisible => false;

        public ICommand LockedPinCommand { get; }

        public ICommand LogOutCommand { get; }

        private string _normalText;
        [LocalizedString]
        public string NormalText
        {
            get => _normalText;

            set => SetProperty(ref _normalText, value);
        }


        

        private string _pinString;
        public string PinString
        {
            get => _pinString;
            set
            {
                SetProperty(ref _pinString, value);
                // The handler runs later on the main thread. If another digit has changed
                // PinString by then, this older call returns early so only the latest value is
                // processed. Errors are written to debug output because nothing awaits this
                // lambda.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Compares the captured value with the field, so typing "1" then "12" quickly
                    // leaves only the "12" call running PinChanged.
                    if (value != _pinString)
                        return;

                    try
                    {
                        await PinChanged();
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex);
                    }
                });
            }
        }

        #endregion

        #region Constructor

        public BasePinViewModel(IPinViewModelFacade pinViewModelFacade)
        {
            _broadcastService = pinViewModelFacade.BroadcastService;
            _lookupPropertyService = pinViewModelFacade.LookupPropertyService;
            _propertyService = pinViewModelFacade.PropertyService;
            _registrationManager = pinViewModelFacade.RegistrationManager;
            _userContext = pinViewModelFacade.UserContext;
            _userService = pinViewModelFacade.UserService;
            _accountService = pinViewModelFacade.AccountService;
            _toastProvider = pinViewModelFacade.ToastProvider;

            LockedPinCommand = new AsyncCommand(HandleLockedPin);     
            ForgotPinCommand = new AsyncCommand(ViewUtil.GuardAsyncCommandMethod(ForgotPin));
            LogOutCommand = new AsyncCommand(ViewUtil.GuardAsyncCommandMethod((Application.Current as App).LogOutUserAsync));
        }


        #endregion

        #region Enums

        protected enum ScreenStatus
        {
            none,
            EnterPin,
            ResetPin,
            ConfirmResetPin,
            CreatePin,
            ConfirmCreatePin,
            WrongPin,
            Locked
        };

        #endregion

        #region Abstract methods

        protected abstract Task OnInitAsync();
        protected abstract Task OnPinEntered();

        protected abstract void SetMessages();


        #endregion

        #region Private methods

        private void SetLockedPinMessages()
        {
            BigText = LocalizedString("Locked");
            NormalText = "";
        }

        /// <summary>
        /// A locked PIN first shows the locked popup and then at once ends the session through
        /// HandleLockedPin. An unlocked PIN starts the app's reset flow instead.
        /// </summary>
        private async Task ForgotPin()
        {
            if (_userContext.IsPinLocked())
            {
                await OnPinLocked();

                await HandleLockedPin();
                return;
            }
            else
            {
                (Application.Current as App).StartResetPinflow();
            }

        }

        /// <summary>
        /// Clears the digits and invalidates the login, then closes the popup. It then replaces the
        /// whole navigation stack with a new root built from a user-information view model resolved
        /// with the parameter true.
        /// </summary>
        private async Task HandleLockedPin()
        {
            PinString = string.Empty;
            _userContext.InvalidateLogin();
            await NavPage.PopRgPluginsModalAsync(true);
            var enterUserInformationViewModel = DIContainer.Instance.Resolve<EnterUserInformationViewModel>(DIContainerExtensions.ToDIParameter(true));
            var page = PageResolver.ResolvePage<EnterUserInformationViewModel>(enterUserInformationViewModel);
            Application.Current.MainPage = new CTNavigationPage(page);
        }

        private async Task InitAsync()
        {
            PinString = string.Empty;
            await OnInitAsync();
        }

        private async Task PinChanged()
        {
            // Exactly four characters counts as a complete PIN, whatever the screen status.
            if (_pinString?.Length == 4)
            {
                await OnPinEntered();
            }
            else if (_screenStatus == ScreenStatus.Locked)
            {
                // While locked, the first digit typed clears the PIN and shows the popup again.
                // Clearing runs PinChanged a second time with an empty string, which falls through
                // both branches and does nothing.
                if (_pinString?.Length == 1)  //This is a hack to allow the user to reattempt to login
                {
                    PinString = string.Empty;
                    _userContext.InvalidateLogin();

                    await OnPinLocked();
                }
            }            
        }

        #endregion

        #region Protected methods

        protected async Task CreatePinAsync(bool isPinReset)
        {
            // IsBusy stays true for the whole request and is cleared at the end on both the
            // success and the error path.
            IsBusy = true;

            var (result, _) = await Task.Run(async () =>
            {
                // Requires that phone validation has already produced a verification id, because
                // .Value is read directly.
                var verificationId = _registrationManager.PhoneNumberValidationResult.VerificationId.Value;

                return await _userService.CreatePinAsync(_enteredPin, verificationId, isPinReset);
            });
           
            if (!result)
                await ToastProvider.ShowErrorToastAsync(LocalizedString("ErrorCreatingPin"));

            else
            {
                await SetDefaultUserPropertyAsync();
            }
            IsBusy = false;
        }

        protected string GetGreeting()
        {
            // Hours 0 to 11 give the morning greeting, 12 to 17 the afternoon one and 18 to 23 the
            // evening one. For example, 17:59 still reads as afternoon.
            return DateTime.Now.Hour < 12 ? LocalizedString("GoodMorning") : DateTime.Now.Hour < 18 ? LocalizedString("GoodAfternoon") : LocalizedString("GoodEvening");
        }

        protected async Task OnPinLocked()
        {
            _screenStatus = ScreenStatus.Locked;
            SetLockedPinMessages();

            var lockedPopUpPage = new LockedPopUpPage(this);
            await NavPage.PushRgPluginsModalAsync(lockedPopUpPage, true);
        }

        protected async Task<bool> ValidateConfirmPinAsync()
        {
            // On a mismatch, both PinString and _enteredPin are emptied so the user starts over
            // from the first entry. The error text stays visible for 1.5 seconds while busy, and
            // then SetMessages restores the subclass's prompts.
            if (_enteredPin != PinString)
            {
                BigText = LocalizedString("WrongPIN");
                NormalText = string.Empty;

                PinString = string.Empty;

                _enteredPin = PinString;
                IsBusy = true;

                await Task.Delay(1500);
                IsBusy = false;

                SetMessages();

                return false;
            }

            return true;
        }

        #endregion

        #region Overrides

        public override async void OnAppearing()
        {
            // Sends the status-bar message, clears the broadcast connection and resets the PIN
            // before the base handler runs.
            MessagingCenter.Send<string>(true.ToString(), "SetStatusBarToLight");
            _broadcastService.ClearConnection();
            await InitAsync();

            base.OnAppearing();
        }
        #endregion

        public async Task SetDefaultUserPropertyAsync()
        {

            // Runs on the main thread because every successful branch ends in page navigation. The
            // fetched list is stored in the lookup service before any choice is made.
            await Device.InvokeOnMainThreadAsync(async () => 
            {
                 var currentPropertyId = _userContext.GetCurrentPropertyId();

                var userProperties = await _propertyService.GetUserPropertiesAsync();
                _lookupPropertyService.SetUserProperties(userProperties);


                PropertyDto userProperty;

                // With no stored property id: an empty or null list stops without navigating,
                // several properties open the choice page, and a single property is used directly.
                if (currentPropertyId == null || currentPropertyId == Guid.Empty)
                {
                    if (userProperties == null || !userProperties.Any())
                        return;

                    else if (userProperties.Count > 1)
                    {
                        (Application.Current as App).ShowPropertyChoicePage();
                        return;
                    }
                    else
                        userProperty = userProperties.FirstOrDefault();
                }
                else
                {
                    // With a stored id, several properties are searched for that id and give null
                    // if none matches, while a single property is used whatever its id. For
                    // example, a stored id and three properties select the one whose Id equals it.
                    userProperty = userProperties.Count > 1
                        ? userProperties.Where(x => x.Id == currentPropertyId).FirstOrDefault()
                        : userProperties.FirstOrDefault();
                }

                _lookupPropertyService.SetDefaultProperty(userProperty);

                ViewUtil.SetCarouselImages(userProperty);

                (Application.Current as App).ShowHomePage();
            });
           
        }

    }
}
