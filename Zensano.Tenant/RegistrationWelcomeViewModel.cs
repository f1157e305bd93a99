/*
 * View model for the registration welcome screen. When the screen appears, it sets the status bar
 * to light and chooses the title, message and button text. The choice depends on whether
 * location-when-in-use permission is set and whether the user's PIN is locked. Its command pushes
 * the next page: the user information page when the permission is set, otherwise the permissions
 * page.
 */
using Autofac;
using Zensano.Data.Security;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class RegistrationWelcomeViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        private readonly ILocationSettings _locationSettings;
        private readonly IUserContext _userContext;


        private string _buttonText;
        private bool _isBusy;
        private string _welcomeMessage;
        private string _welcomeTitle;

        public RegistrationWelcomeViewModel(
            ILookupPropertyService lookupPropertyService,
            ILocationSettings locationSettings,
            IUserContext userContext)
        {
            _locationSettings = locationSettings;
            _userContext = userContext;
            // Each time this view model is built, the lookup property service is cleared before
            // any navigation from this screen.
            lookupPropertyService.Clear();

            // The command starts the async navigation but does not wait for it to finish.
            NextPageCommand = new Command(async () => await GoToNextPageAsync());
        }

        [LocalizedString]
        public string ButtonText
        {
            get => _buttonText;
            set => SetProperty(ref _buttonText, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public Command NextPageCommand { get; }

        [LocalizedString]
        public string WelcomeMessage
        {
            get => _welcomeMessage;
            set => SetProperty(ref _welcomeMessage, value);
        }

        [LocalizedString]
        public string WelcomeTitle
        {
            get => _welcomeTitle;
            set => SetProperty(ref _welcomeTitle, value);
        }

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        public async Task GoToNextPageAsync()
        {
            // IsBusy stays true while the next view model is resolved and its page is pushed, and
            // is cleared only after the push is awaited.
            IsBusy = true;

            // The PIN-lock flag is passed as a resolve parameter, so the user information view
            // model receives it at construction.
            BaseViewModel viewModel = _locationSettings.IsPermissionLocationWhenInUseSet() ?
                DIContainer.Instance.Resolve<EnterUserInformationViewModel>(_userContext.IsPinLocked().ToDIParameter()) : DIContainer.Instance.Resolve<PermissionsViewModel>();

            var page = this.PageResolver.ResolvePage(viewModel);
            await NavPage.PushPageAsync(page, true);

            IsBusy = false;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Send(false.ToString(), "SetStatusBarToLight");

            bool isLocationDenied = !_locationSettings.IsPermissionLocationWhenInUseSet();
            // The button text follows the same permission test as GoToNextPageAsync: "GetStarted"
            // leads to the permissions page, "AccountVerification" to user information.
            ButtonText = isLocationDenied ? LocalizedString("GetStarted") : LocalizedString("AccountVerification");

            // A locked PIN overrides the permission-based wording: the title is blank and the
            // message asks for a new PIN.
            if (_userContext.IsPinLocked())
            {
                WelcomeTitle = string.Empty;
                WelcomeMessage = LocalizedString("PleaseClickOnAccountVerificationButtonToSetANewPIN");
            }
            else
            {
                WelcomeTitle = $"{LocalizedString("Welcome")}!";
                // For example, with permission set and no lock, the message is the thank-you text,
                // a line break, "Resident App. ", then the proceed-to-verification text.
                WelcomeMessage = $"{LocalizedString("ThankYouForDownloading")}\nResident App. {(isLocationDenied ? LocalizedString("PleaseClickOnTheButtonBelowToGetStarted") : LocalizedString("PleaseProceedToAccountVerification"))}";
            }
        }
    }
}
