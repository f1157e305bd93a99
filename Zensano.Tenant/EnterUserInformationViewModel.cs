/*
 * Collects a last name and phone number on a page, checks them locally as they change, and on
 * submit asks the account service to match them to a tenant user. Property setters raise change
 * notifications, and while the page is showing a handler re-runs the input checks whenever one of
 * the four text fields changes, which sets InputIsValid. Submitting does nothing unless
 * InputIsValid is true. Otherwise it verifies with the service, stores the entered values as
 * preferences, and pushes either a success or an invalid-verification page. A match also fills the
 * user context and the registration manager's phone validation result.
 */
namespace Zensano.Tenant
{
    using Autofac.Core;
    using Autofac;
    using Zensano.Data;
    using Zensano.Data.Security;
    using Zensano.Data.Storage;
    using Zensano.Tenant.Domain;
    using Zensano.Tenant.Domain.Common;
    using System;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.ComponentModel;
    using Xamarin.Forms;

    public class EnterUserInformationViewModel: BaseViewModel, IDefaultControlTemplateUser
    {
        private readonly IAccountService _accountService;
        private readonly ILocalStorage _localStorage;
        private readonly bool _lockedPin;
        /// <summary>
        /// Set at construction. It empties the welcome title, switches the page title to
        /// VerifyAccount, and is passed as a parameter to the success view model.
        /// </summary>
        private readonly IRegistrationManager _registrationManager;
        private readonly IUserContext _userContext;

        private string email;
        private string firstName;
        private bool inputIsValid;
        private bool isBusy;
        private string lastName;
        private string phoneNumber;
        private string welcomeMessage;
        private string welcomeTitle;

        public EnterUserInformationViewModel(IAccountService accountService, ILocalStorage localStorage,
            IRegistrationManager registrationManager, IUserContext userContext, bool lockedPin = false)
        {
            _accountService = accountService;
            _userContext = userContext;
            _localStorage = localStorage;

            // When lockedPin is true the title is empty; otherwise it is the localized Welcome
            // text followed by "!".
            WelcomeTitle = lockedPin ? string.Empty : LocalizedString("Welcome") + "!";
            WelcomeMessage = LocalizedString("ToRegisterAndUserPleaseEnterInformation");
            _registrationManager = registrationManager;
            _lockedPin = lockedPin;

            // No CanExecute predicate is given, so the command is always executable; the
            // InputIsValid gate is applied inside SubmitInformationAsync instead.
            SubmitInformationCommand = new Command(async () => await SubmitInformationAsync());
        }

        public string Email
        {
            get => this.email;
            set => this.SetProperty(ref this.email, value);
        }

        public string FirstName
        {
            get => this.firstName;
            set => this.SetProperty(ref this.firstName, value);
        }

        public override ImageSource ImageSource => string.Empty;

        /// <summary>
        /// Within this class it is set by ValidateInputs, and it must be true before
        /// SubmitInformationAsync does any work.
        /// </summary>
        public bool InputIsValid
        {
            get => this.inputIsValid;
            set => this.SetProperty(ref this.inputIsValid, value);
        }

        public bool IsBusy
        {
            get => this.isBusy;
            set => this.SetProperty(ref this.isBusy, value);
        }


        public string LastName
        {
            get => this.lastName;
            set => this.SetProperty(ref this.lastName, value);
        }

        [LocalizedString]
        public override string PageTitle => _lockedPin ? LocalizedString("VerifyAccount") : LocalizedString("VerifyIdentity");

        public string PhoneNumber
        {
            get => this.phoneNumber;
            set => this.SetProperty(ref this.phoneNumber, value);
        }

        public Command SubmitInformationCommand { get; }

        [LocalizedString]
        public string WelcomeMessage
        {
            get => this.welcomeMessage;
            set => this.SetProperty(ref this.welcomeMessage, value);
        }

        [LocalizedString]
        public string WelcomeTitle
        {
            get => this.welcomeTitle;
            set => this.SetProperty(ref this.welcomeTitle, value);
        }

        /// <summary>
        /// Goes to the next page after checking if the user provided information is valid or not.
        /// </summary>
        /// <param name="tenantUserId">The Tenant User Id. If successful, the<b>tenantUserId</b> is not <c>NULL</c></param>
        private async Task OnDataValidated(Guid? tenantUserId)
        {
            // Both values are stored before branching, so they are kept whether or not
            // verification found a match.
            this._localStorage.TrySetPreference("VFC_LastName", this.LastName);
            this._localStorage.TrySetPreference("VFC_PhoneNumber", this.PhoneNumber);

            BaseViewModel nextViewModel;

            // A null id means the service returned no user or threw. Both cases lead to the
            // invalid-verification page, which receives the entered last name and phone as named
            // parameters.
            if (tenantUserId.HasValue)
            {
                this._userContext.TrySetUserInfo(new UserInfoDto
                {
                    TenantUserId = tenantUserId.Value,
                    FirstName = this.FirstName
                });
                // The login value is the Guid's string form.
                this._userContext.TrySetLogin(tenantUserId.ToString());
                nextViewModel = Autofac.ResolutionExtensions.Resolve<SuccessfulVerificationViewModel>(DIContainer.Instance, this._lockedPin.ToDIParameter());
            }
            else
            {
                nextViewModel = Autofac.ResolutionExtensions.Resolve<InvalidVerificationViewModel>(DIContainer.Instance, new NamedParameter("lastName", this.LastName), new NamedParameter("cellPhone", this.PhoneNumber));
            }

            var nextPage = this.PageResolver.ResolvePage(nextViewModel);
            await this.NavPage.PushPageAsync(nextPage);
        }

        private async Task SubmitInformationAsync()
        {
            if (!this.InputIsValid)
            {
                return;
            }
            // IsBusy stays true across both the service call and the page push.
            IsBusy = true;
            // Call API before going to the next page.
            var tenantUserId = await this.ValidateUserData();
            await this.OnDataValidated(tenantUserId);
            IsBusy = false;
        }

        private void ValidateInputs()
        {
            // The phone pattern is not anchored, so a match anywhere in the text is enough. For
            // example, "(555) 123-4567" and "5551234567" both match, because parentheses, dashes
            // and spaces between the 3-3-4 digit groups are all optional.
            var match = string.IsNullOrEmpty(PhoneNumber) ? false : Regex.Match(PhoneNumber, @"\(?\d{3}\)?-? *\d{3}-? *-?\d{4}").Success;
            var match2 = string.IsNullOrEmpty(Email) ? false : Regex.Match(Email, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$").Success;
            // Only a non-empty last name and a phone match make the input valid; the email result
            // does not enter this condition.
            InputIsValid = !string.IsNullOrEmpty(LastName) && match;
        }

        /// <summary>
        /// Returns the matched tenant user's id, or null when the service returns null or throws;
        /// any exception is discarded.
        /// </summary>
        private async Task<Guid?> ValidateUserData()
        {
            try
            {
                var tenantUser = await this._accountService.VerifyTenantUserDataAsync(this.LastName, this.PhoneNumber);

                if (tenantUser != null)
                {
                    // FirstName is overwritten with the service's value, which OnDataValidated
                    // then copies into the UserInfoDto.
                    this.FirstName = tenantUser.FirstName;

                    // The last phone digits, verification id and masked email from the matched
                    // user are stored on the registration manager, marked Valid.
                    this._registrationManager.PhoneNumberValidationResult = new PhoneNumberValidationResultDto
                    {
                        PhoneNumberLastFourDigits = tenantUser.PhoneNumberLastDigits,
                        ValidationResult = ValidationResult.Valid,
                        VerificationId = tenantUser.PhoneVerificationId,
                        ObfuscatedEmail = tenantUser.ObfuscatedEmail
                    };
                    return tenantUser.Id;
                }
            }
            catch
            {
            }

            return null;
        }

        public override void OnAppearing()
        {
            // The sender is the string "False", sent under the message name SetStatusBarToLight.
            MessagingCenter.Send(false.ToString(), "SetStatusBarToLight");

            base.OnAppearing();
            // Each subscription here is paired with the removal in OnDisappearing. Validation
            // therefore runs only while the page is visible, and repeated appearances do not stack
            // handlers.
            this.PropertyChanged += this.EnterUserInformationViewModel_PropertyChanged;
        }
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            this.PropertyChanged -= this.EnterUserInformationViewModel_PropertyChanged;
        }

        private void EnterUserInformationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only these four properties trigger validation. Changes to InputIsValid or IsBusy
                // fall to the default case, so setting InputIsValid inside ValidateInputs does not
                // re-enter it.
                case nameof(this.LastName) :
                case nameof(this.FirstName) :
                case nameof(this.PhoneNumber) :
                case nameof(this.Email) :
                    ValidateInputs();
                    break;

                default : break;
            }
        }
    }
}
