/*
 * View model for a page where the user types a six-digit code, used either right after
 * registration (welcome mode) or for a PIN reset. The constructor copies the stored last name,
 * phone number and login GUID into fields, picks a message set, and in welcome mode clears those
 * stored values. Digit commands build a list of entered digits, and ValidateCodeAsync sends it
 * with the VerificationId held on the registration manager's PhoneNumberValidationResult. On
 * success the stored values are written back and the user moves on to PIN entry, creation or
 * reset. The resend and reset paths refresh that VerificationId, so a code can only be checked
 * after one of them, or an earlier step, has set it.
 */
using Autofac;
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Data.Storage;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Zensano.Tenant.DigitAdjustmentArgs;

namespace Zensano.Tenant
{
    public class SuccessfulVerificationViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        /// <summary>
        /// Chooses the text, bot image and background color that SetPageMessages applies;
        /// wrongVfCode is set only after a failed verification.
        /// </summary>
        private enum MessageSet
        {
            welcome,
            reset,
            wrongVfCode
        }

        /// <summary>
        /// When resetPIN is true the page runs in reset mode. Otherwise it runs in welcome mode.
        /// The stored values are read into fields before RemoveUserBasicInfo runs, so
        /// SetUserBasicInfo can restore them once a code is verified.
        /// </summary>
        public SuccessfulVerificationViewModel(
            IRegistrationManager registrationManager,
            ILocalStorage localStorage,
            IAccountService accountService,
            IUserContext userContext,
            IUserService userService,
            bool resetPIN = false)
        {
            _registrationManager = registrationManager;
            _localStorage = localStorage;
            _accountService = accountService;
            _userContext = userContext;
            _userService = userService;

            _localStorage.TryGetPreference("VFC_LastName", out _tenantLastName);
            _localStorage.TryGetPreference("VFC_PhoneNumber", out _tenantPhoneNumber);

            // If the login is not a GUID, TryParse leaves _tenantId as Guid.Empty, which
            // ResendCodeClickedAsync treats as having no tenant id.
            Guid.TryParse(_userContext.GetLogin(), out _tenantId);

            IsResetPINRequest = resetPIN;
            if (IsResetPINRequest)
            {
                SetPageMessages(MessageSet.reset);
            }
            else
            {
                SetPageMessages(MessageSet.welcome);
                // In welcome mode the last name, phone number and login stay cleared until a code
                // is verified.
                RemoveUserBasicInfo();
            }

            // Both resend commands pass resendClicked true. They therefore always reuse the
            // current VerificationId and never run the reset validation branch.
            ResendCodeByCellPhoneCommand = new Command(async () => await ResendCodeClickedAsync(VerificationMessageType.cellPhone, true));
            ResendCodeByEmailCommand = new Command(async () => await ResendCodeClickedAsync(VerificationMessageType.Email, true));

            ValidateCodeCommand = new Command(async () => await ValidateCodeAsync());

            // Mirrors each edit made in the code entry control into CurrentlyEnteredDigits.
            DigitEnteredCommand = new Command<DigitAdjustmentArgs>(digitArgs => Handle(digitArgs));
        }

        /// <summary>
        /// Keeps CurrentlyEnteredDigits in step with the input. Example: [1,2,3] with Replacing at
        /// Index 1 and Value 7 gives [1,7,3], and a Removal then gives [1,7]. A Removal on an empty
        /// list throws, because RemoveAt gets -1.
        /// </summary>
        private void Handle(DigitAdjustmentArgs digitArgs)
        {
            switch (digitArgs.Type)
            {
                case AdjustmentType.Removal:
                    CurrentlyEnteredDigits.RemoveAt(CurrentlyEnteredDigits.Count - 1);
                    break;
                case AdjustmentType.Addition:
                    CurrentlyEnteredDigits.Add(digitArgs.Value);
                    break;
                case AdjustmentType.Replacing:
                    CurrentlyEnteredDigits[digitArgs.Index] = digitArgs.Value;
                    break;
                default:
                    throw new NotSupportedException($"{digitArgs.Type} value of type {nameof(AdjustmentType)} is not handled in {nameof(Handle)}");
            }
        }

        /// <summary>
        /// Reads the stored last name and phone number again and asks the service to check them. On
        /// a non-null result, it seeds the registration manager with a Valid result carrying the
        /// returned verification id, so later resends and validation have an id to use.
        /// </summary>
        private async Task InterruptedLogin()
        {
            string lastName = null;
            string phoneNumber = null;
            _localStorage.TryGetPreference("VFC_LastName", out lastName);
            _localStorage.TryGetPreference("VFC_PhoneNumber", out phoneNumber);

            var resultDto = await _accountService.VerifyTenantUserDataAsync(lastName, phoneNumber);
            if (resultDto is not null)
            {
                _registrationManager.PhoneNumberValidationResult = new PhoneNumberValidationResultDto()
                {
                    PhoneNumberLastFourDigits = resultDto.PhoneNumberLastDigits,
                    ValidationResult = ValidationResult.Valid,
                    VerificationId = resultDto.PhoneVerificationId
                };

                // Example: last digits 1234 are shown as ***-***-1234.
                Line3Msg = $"***-***-{resultDto.PhoneNumberLastDigits}";
            }
        }

        /// <summary>
        /// Counterpart of SetUserBasicInfo; clears the same two preference keys and the login.
        /// </summary>
        private void RemoveUserBasicInfo()
        {
            _localStorage.TryRemovePreferencesKey("VFC_LastName");
            _localStorage.TryRemovePreferencesKey("VFC_PhoneNumber");
            _userContext.TrySetLogin(null);
        }

        /// <summary>
        /// Runs in two modes. With resendClicked false in reset mode, it asks the service for a
        /// fresh reset validation. Otherwise it resends a code for the existing VerificationId over
        /// the chosen route.
        /// </summary>
        private async Task ResendCodeClickedAsync(VerificationMessageType messageRoute = VerificationMessageType.cellPhone,
            bool resendClicked = false)
        {
            if (messageRoute == VerificationMessageType.Email && string.IsNullOrEmpty(TenantObfuscatedEmail))
            {
                await ToastProvider.ShowErrorToastAsync(LocalizedString("NoRegisteredEmailError"));
                IsBusy = false;
                return;
            }

            IsBusy = true;

            try
            {
                // Shows the reset messages for the chosen route, so Line3Msg is refilled with the
                // masked phone number or the email the code goes to.
                SetPageMessages(MessageSet.reset, messageRoute);

                if (IsResetPINRequest && !resendClicked)
                {
                    // Trace of the user id choice. If GetUserId does not parse (Guid.Empty) and
                    // _tenantId is set, _tenantId is used. Otherwise, if the login parses, the
                    // login's GUID replaces whatever was parsed from GetUserId.
                    Guid.TryParse(_userContext.GetUserId(), out Guid userId);
                    if (userId == Guid.Empty && _tenantId != Guid.Empty)
                        userId = _tenantId;
                    else if (Guid.TryParse(_userContext.GetLogin(), out Guid parsedUserId))
                        userId = parsedUserId;

                    // A Valid result is stored on the registration manager, and its VerificationId
                    // is what ValidateCodeAsync and later resends use.
                    var validationResult = await _accountService.ValidateResetPinAsync(userId);
                    if (validationResult.ValidationResult == ValidationResult.Valid)
                    {
                        _registrationManager.PhoneNumberValidationResult = validationResult;
                    }
                    else
                    {
                        await ToastProvider.ShowErrorToastAsync(LocalizedString("ResendMfaCodeErrorMessage"));
                        IsBusy = false;
                        return;
                    }
                }
                else
                {
                    // If PhoneNumberValidationResult or its VerificationId is null, this line
                    // throws. The catch below turns that into the error toast.
                    var resendResultDto = await _accountService.ResendMfaCodeAsync((Guid)_registrationManager.PhoneNumberValidationResult.VerificationId, messageRoute);
                    if (resendResultDto is not null)
                    {
                        // Replacing the id makes the next ValidateCodeAsync check against the code
                        // just sent.
                        _registrationManager.PhoneNumberValidationResult.VerificationId = resendResultDto.VerificationId;
                    }
                }
            }
            catch (Exception)
            {
                await ToastProvider.ShowErrorToastAsync(LocalizedString("ResendMfaCodeErrorMessage"));
            }

            // Reached after both success and a caught failure, so the busy indicator is cleared
            // either way. The early returns above clear it themselves.
            IsBusy = false;
        }

        /// <summary>
        /// The welcome and reset sets differ only in heading, bot image and color. Both start
        /// TrySetPhoneNumber without awaiting it, so Line3Msg fills in after this method returns.
        /// The wrongVfCode set blanks Line3Msg.
        /// </summary>
        private void SetPageMessages(MessageSet msgset, VerificationMessageType messageRoute = VerificationMessageType.cellPhone)
        {
            switch (msgset)
            {
                case MessageSet.welcome:
                    CongratMsg = LocalizedString("Congratulations");
                    Line1Msg = LocalizedString("PleaseEnterSixDigitCodeSentTo");
                    Line2Msg = " ";
                    Task.Run(async () => await TrySetPhoneNumber(messageRoute));
                    BotType = Images.BotCongratulations164;
                    BotBackgroundColor = Colors.CasaLightGreen;

                    break;
                case MessageSet.reset:
                    CongratMsg = " ";
                    Line1Msg = LocalizedString("PleaseEnterSixDigitCodeSentTo");
                    Line2Msg = " ";
                    Task.Run(async () => await TrySetPhoneNumber(messageRoute));
                    BotType = Images.BotMagnifierIcon;
                    BotBackgroundColor = Colors.LightRed;

                    break;
                case MessageSet.wrongVfCode:
                    CongratMsg = " ";
                    Line1Msg = LocalizedString("YouEnteredTheWrongCode");
                    Line2Msg = LocalizedString("PleaseTryAgain");
                    Line3Msg = " ";
                    BotType = Images.BotMagnifierIcon;
                    BotBackgroundColor = Colors.LightRed;

                    break;
                default:
                    CongratMsg = " ";
                    Line1Msg = " ";
                    Line2Msg = " ";
                    Line3Msg = " ";
                    BotBackgroundColor = Colors.LightRed;
                    BotType = Images.BotQuestionIcon;

                    break;
            }
        }

        /// <summary>
        /// Writes back the values captured in the constructor. ValidateCodeAsync calls it after a
        /// successful code check.
        /// </summary>
        private void SetUserBasicInfo()
        {
            _localStorage.TrySetPreference("VFC_LastName", _tenantLastName);
            _localStorage.TrySetPreference("VFC_PhoneNumber", _tenantPhoneNumber);
            _userContext.TrySetLogin(_tenantId.ToString());
        }

        private async Task TrySetPhoneNumber(VerificationMessageType messageRoute)
        {
            var phoneValidationResult = _registrationManager?.PhoneNumberValidationResult;

            var email = await _accountService.GetTenantObfuscatedEmail(_userContext.GetUserId());
            TenantObfuscatedEmail = email;

            // With no validation result stored yet, the phone route asks the service for the last
            // four digits by user id. The email route shows the email after the mask prefix.
            if (phoneValidationResult is null)
            {
                var userId = _userContext.GetUserId();

                if (messageRoute == VerificationMessageType.cellPhone)
                {
                    var digits = await _accountService.GetPhoneNumberLastFourDigits(userId);
                    phoneValidationResult = new PhoneNumberValidationResultDto()
                    {
                        PhoneNumberLastFourDigits = digits
                    };

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Line3Msg = $"***-***-{digits}";
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Line3Msg = $"***-***-{TenantObfuscatedEmail}";
                    });
                }
            }
            else
            {
                if (messageRoute == VerificationMessageType.cellPhone)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Line3Msg = phoneValidationResult is null ? "***-***-****" : $"***-***-{phoneValidationResult.PhoneNumberLastFourDigits}";
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Line3Msg = TenantObfuscatedEmail ?? "";
                    });
                }
            }
        }

        /// <summary>
        /// Joins the entered digits into the code, for example [4,0,1,9,2,7] becomes "401927", and
        /// verifies it against the stored VerificationId. The outcome is PIN entry, PIN creation or
        /// reset, or the wrong-code messages.
        /// </summary>
        private async Task ValidateCodeAsync()
        {
            IsBusy = true;
            var confirmationSuccessful = false;
            var userExists = false;

            try
            {
                var confirmationResult = await Task.Run(async () =>
                {
                    // Value throws when no VerificationId is stored. The catch below reports this
                    // as CodeCantBeValidated.
                    var verificationId = _registrationManager.PhoneNumberValidationResult.VerificationId.Value;
                    var enteredDigits = string.Join("", CurrentlyEnteredDigits);

                    return await _accountService.VerifyMfaCodeAsync(enteredDigits, verificationId);
                });

                // A null result counts as unsuccessful, which leads to the wrong-code messages.
                confirmationSuccessful = confirmationResult?.ConfirmationStatus == ConfirmationStatus.Success;
                userExists = confirmationResult?.UserExists == true;
                if (confirmationSuccessful)
                    SetUserBasicInfo();

                // An existing user outside reset mode goes to the PIN entry page. Any other
                // success resolves either the reset or the create PIN view model from the
                // container and pushes its page.
                if (confirmationSuccessful && userExists && !IsResetPINRequest)
                {
                    _userContext.TrySetLogin(_tenantId.ToString());
                    (Application.Current as App).ShowEnterPinPage();
                }
                else if (confirmationSuccessful)
                {
                    var pinViewModel = (BasePinViewModel)DIContainer.Instance.Resolve(IsResetPINRequest ? typeof(PinResetViewModel) : typeof(PinCreateViewModel));
                    var page = PageResolver.ResolvePage<BasePinViewModel>(pinViewModel);
                    await NavPage.PushPageAsync(page).ConfigureAwait(true);
                }
                else
                {
                    // Only the messages change here; CurrentlyEnteredDigits is not cleared.
                    SetPageMessages(MessageSet.wrongVfCode);
                }
            }
            catch (Exception e)
            {
                _ = e;
                await ToastProvider.ShowErrorToastAsync(LocalizedString("CodeCantBeValidated")).ConfigureAwait(true);
            }

            IsBusy = false;
        }

        /// <summary>
        /// In reset mode, every appearance starts a resend with resendClicked false. This takes the
        /// ValidateResetPinAsync branch, which produces the verification id for the reset.
        /// </summary>
        public override void OnAppearing()
        {
            MessagingCenter.Send(bool.FalseString, "SetStatusBarToLight");
            if (IsResetPINRequest)
                Device.BeginInvokeOnMainThread(async () => await ResendCodeClickedAsync(resendClicked: false));

            base.OnAppearing();
        }

        #region PublicProperties

        public Xamarin.Forms.Color BotBackgroundColor
        {
            get => _botBackgroundColor;
            set => SetProperty(ref _botBackgroundColor, value);
        }

        public ImageSource BotType
        {
            get => _botType;
            set => SetProperty(ref _botType, value);
        }

        /// <summary>
        /// Fixed length of the code input, matching the six-digit wording of Line1Msg.
        /// </summary>
        public int CodeDigitCount => 6;

        [LocalizedString]
        public string CongratMsg
        {
            get => _congratMsg;
            set => SetProperty(ref _congratMsg, value);
        }

        public Command<DigitAdjustmentArgs> DigitEnteredCommand { get; }
        /// <summary>
        /// Reset mode shows no back arrow; welcome mode shows the left arrow.
        /// </summary>
        public override ImageSource ImageSource => IsResetPINRequest ? Images.NoImage : Images.BlueLeftArrow18;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsResetPINRequest
        {
            get => _isResetPINRequest;
            set => SetProperty(ref _isResetPINRequest, value);
        }
        public override EventHandler LeftIconClick => null;
        public override Color LeftIconColor => Color.Default;

        [LocalizedString]
        public string Line1Msg
        {
            get => _line1Msg;
            set => SetProperty(ref _line1Msg, value);
        }

        [LocalizedString]
        public string Line2Msg
        {
            get => _line2Msg;
            set => SetProperty(ref _line2Msg, value);
        }

        [LocalizedString]
        public string Line3Msg
        {
            get => _line3Msg;
            set => SetProperty(ref _line3Msg, value);
        }

        public string TenantObfuscatedEmail
        {
            get => _tenantObfuscatedEmail;
            set => SetProperty(ref _tenantObfuscatedEmail, value);
        }

        [LocalizedString]
        public override string PageTitle
        {
            get => IsResetPINRequest ? LocalizedString("ResetPIN") : LocalizedString("VerifyAccount");
        }

        public Command ResendCodeByCellPhoneCommand { get; }

        public Command ResendCodeByEmailCommand { get; }

        public Command ValidateCodeCommand { get; }

        #endregion

        #region PrivateProperties

        private readonly IAccountService _accountService;
        private readonly ILocalStorage _localStorage;
        private readonly IRegistrationManager _registrationManager;
        /// <summary>
        /// Set only in the constructor; stays Guid.Empty when the login is not a GUID.
        /// </summary>
        private readonly Guid _tenantId;
        private readonly IUserContext _userContext;
        private readonly IUserService _userService;
        private Color _botBackgroundColor;
        private ImageSource _botType;
        private IList<int> _digits;
        private bool _isBusy;
        private bool _isResetPINRequest;
        private string _line1Msg;
        private string _line2Msg;
        private string _line3Msg;
        private string _congratMsg;
        private string _tenantLastName;
        private string _tenantPhoneNumber;
        private string _tenantObfuscatedEmail;

        /// <summary>
        /// Created on first use, so Handle and ValidateCodeAsync never see a null list.
        /// </summary>
        private IList<int> CurrentlyEnteredDigits => _digits ??= new List<int>();

        #endregion
    }
}
