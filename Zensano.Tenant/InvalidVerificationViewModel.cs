/*
 * Drives a three-step flow for a user whose verification failed: an initial choice, a form for
 * name, email, phone and property, and a submitted screen. ProcessInvalidVerificationState sets
 * one of three state flags true and the other two false, and the page binds these flags to panel
 * visibility. While the handler is subscribed, the model's own PropertyChanged events for
 * FirstName, PropertyName and Email rerun email validation, which enables or disables the submit
 * button through FormIsValid. SubmitDataAsync sends the collected values as a ticket and moves to
 * the Submitted step on success. Appearing and disappearing are skipped entirely while the form
 * step is active.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Zensano.Data;
using Zensano.Tenant.Domain;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class InvalidVerificationViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        readonly IFreshTicketService _freshTicketService;
        string _email;
        bool _emailIsValid;
        /// <summary>
        /// Result of the last email regex check; EmailIsValid, which colours the entry, follows it
        /// only when RevalidateBindables or ValidateEmail copies it across.
        /// </summary>
        bool _emailValidationSuccess;
        string _firstName;
        bool _formIsValid;
        /// <summary>
        /// Current flow step; only the EnterAdditionalInfo and Submitted transitions store it, so
        /// before either of them it keeps the enum's default value.
        /// </summary>
        InvalidVerificationState _invalidVerificationState;
        bool _isBusy;
        bool _isEnterInfoState;
        bool _isInitialState;
        bool _isSubmittedState;
        string _propertyName;

        /// <summary>
        /// LastName and CellPhone arrive prefilled from the caller, while the other form fields
        /// start as null.
        /// </summary>
        public InvalidVerificationViewModel(IFreshTicketService freshTicketService, string lastName, string cellPhone)
        {
            GoToEnterAdditionalInfoCommand = new Command(GoToEnterAdditionalInfo);
            SubmitDataCommand = new Command(async () => await SubmitDataAsync());
            CloseApplicationCommand = new AsyncCommand(CloseTheApp);
            _freshTicketService = freshTicketService;
            LastName = lastName;
            CellPhone = cellPhone;
        }

        /// <summary>
        /// Plain auto-property, so edits raise no change notification and never trigger validation;
        /// the same holds for LastName.
        /// </summary>
        public string CellPhone { get; set; }

        public ICommand CloseApplicationCommand { get; }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public bool EmailIsValid
        {
            get => _emailIsValid;
            set => SetProperty(ref _emailIsValid, value);
        }

        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        public bool FormIsValid
        {
            get => _formIsValid;
            set => SetProperty(ref _formIsValid, value);
        }

        public Command GoToEnterAdditionalInfoCommand { get; }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsEnterInfoState
        {
            get => _isEnterInfoState;
            set => SetProperty(ref _isEnterInfoState, value);
        }

        public bool IsInitialState
        {
            get => _isInitialState;
            set => SetProperty(ref _isInitialState, value);
        }

        public bool IsSubmittedState
        {
            get => _isSubmittedState;
            set => SetProperty(ref _isSubmittedState, value);
        }

        public string LastName { get; set; }

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        [LocalizedString]
        public override string PageTitle => LocalizedString("VerifyAccount");

        public string PropertyName
        {
            get => _propertyName;
            set => SetProperty(ref _propertyName, value);
        }

        public Command SubmitDataCommand { get; }

        async Task CloseTheApp()
        {
            await Device.InvokeOnMainThreadAsync(() =>
            {
                DependencyService.Resolve<ICloseApplicationService>().CloseApplication();
            });
        }

        /// <summary>
        /// True while the form step is active, which makes OnAppearing and OnDisappearing return
        /// early, so the base hooks do not run and the validation handler stays subscribed while
        /// the page comes and goes.
        /// </summary>
        bool DebounceRefreshOnReappearing()
        {
            return _invalidVerificationState == InvalidVerificationState.EnterAdditionalInfo;
        }

        void GoToEnterAdditionalInfo()
        {
            ProcessInvalidVerificationState(InvalidVerificationState.EnterAdditionalInfo);
        }

        /// <summary>
        /// Only these three fields rerun validation; every other property change, including the
        /// state flags and EmailIsValid set by validation itself, falls through the switch.
        /// </summary>
        void InvalidVerificationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(FirstName):
                case nameof(PropertyName):
                case nameof(Email):
                    ValidateInputs();
                    break;
            }
        }

        /// <summary>
        /// The Initial case changes only the flags and leaves the stored state as it was.
        /// </summary>
        void ProcessInvalidVerificationState(InvalidVerificationState state)
        {
            switch (state)
            {
                case InvalidVerificationState.Initial:
                    IsInitialState = true;
                    IsEnterInfoState = false;
                    IsSubmittedState = false;
                    break;
                case InvalidVerificationState.EnterAdditionalInfo:
                    IsInitialState = false;
                    IsEnterInfoState = true;
                    IsSubmittedState = false;
                    _invalidVerificationState = InvalidVerificationState.EnterAdditionalInfo;
                    break;
                case InvalidVerificationState.Submitted:
                    IsInitialState = false;
                    IsEnterInfoState = false;
                    IsSubmittedState = true;
                    _invalidVerificationState = InvalidVerificationState.Submitted;
                    break;
            }
        }

        /// <summary>
        /// Only ever clears the red error state: once the regex passes, EmailIsValid goes true, but
        /// a failing check never sets it false here, so text the regex rejects stays uncoloured
        /// until ValidateEmail runs.
        /// </summary>
        void RevalidateBindables()
        {
            if (_emailValidationSuccess && !EmailIsValid)
            {
                EmailIsValid = true;
            }
        }

        /// <summary>
        /// Shows the spinner for the whole request; on success the view switches to the submitted
        /// panel, and on failure it stays on the form and shows a generic error toast.
        /// </summary>
        async Task SubmitDataAsync()
        {
            IsBusy = true;

            var credentials = new InvalidUserLoginCredentials
            {
                FirstName = FirstName,
                LastName = LastName,
                CellPhone = CellPhone,
                Email = Email,
                PropertyName = PropertyName
            };

            if (await _freshTicketService.AddTicketAsync(credentials))
            {
                ProcessInvalidVerificationState(InvalidVerificationState.Submitted);
            }
            else
            {
                await ToastProvider.ShowGenericErrorToastAsync();
            }

            IsBusy = false;
        }

        void ValidateInputs()
        {
            // A null or empty email fails without running the regex, because Regex.Match throws on
            // a null input.
            _emailValidationSuccess = !string.IsNullOrEmpty(Email) && Regex.Match(Email, RegexConstants.EmailValidationRegex).Success;
            RevalidateBindables();
            // Submission is gated on the email check alone; first name and property name trigger
            // this method but are not tested here.
            FormIsValid = _emailValidationSuccess;
        }

        public override void OnAppearing()
        {
            if (DebounceRefreshOnReappearing())
            {
                return;
            }

            base.OnAppearing();
            // Shows the panel for the stored step, which on first appearance is the enum's default
            // value and after a successful send is Submitted.
            ProcessInvalidVerificationState(_invalidVerificationState);
            // Subscribed on each appearance and removed in OnDisappearing, so validation runs only
            // while the page is shown or held on the form step.
            PropertyChanged += InvalidVerificationViewModel_PropertyChanged;
            // Starts the email entry uncoloured, so it is not red before the user types.
            EmailIsValid = true;
        }

        public override void OnDisappearing()
        {
            if (DebounceRefreshOnReappearing())
            {
                return;
            }

            base.OnDisappearing();
            PropertyChanged -= InvalidVerificationViewModel_PropertyChanged;
        }

        /// <summary>
        /// Copies the last check result into EmailIsValid; within this class, this is the only
        /// place it can become false and turn the email text red.
        /// </summary>
        public void ValidateEmail()
        {
            EmailIsValid = _emailValidationSuccess;
        }
    }
}
