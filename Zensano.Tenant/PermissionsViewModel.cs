/*
 * Lets the user grant location permission and then moves on to the user-information screen. The
 * command built in the constructor runs SetPermissionAsync, which requests the permission through
 * the location service, shows a modal confirmation popup whose text reports granted or denied, and
 * hands the user's answer to PopupConfirmation. Approval there disables the update button and
 * replaces the application's main page with a new navigation root.
 */
using System.Threading.Tasks;
using Autofac;
using Zensano.Data.Security;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Domain;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class PermissionsViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        private readonly ILocationService _locationService;
        private readonly IUserContext _userContext;
        private string _description;
        private bool _isUpdatePermissionsButtonEnabled;

        public PermissionsViewModel(ILocationService locationService, IUserContext userContext)
        {
            _locationService = locationService;
            _userContext = userContext;
            IsUpdatePermissionsButtonEnabled = true;

            SetPermissionCommand = new AsyncCommand(async () =>
            {
                await SetPermissionAsync();
            });

            Description = LocalizedString(nameof(Global.ThisAppUsesLocationServiceToDisplayWeather));
        }

        [LocalizedString]
        public string Description
        {
            get => _description;
            set { SetProperty(ref _description, value); }
        }

        public bool IsUpdatePermissionsButtonEnabled
        {
            get => _isUpdatePermissionsButtonEnabled;
            set { SetProperty(ref _isUpdatePermissionsButtonEnabled, value); }
        }

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override System.EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        [LocalizedString]
        public override string PageTitle => LocalizedString(nameof(Global.Permissions));

        public System.Windows.Input.ICommand SetPermissionCommand { get; }

        private Task PopupConfirmation(CTConfirmationResponse response)
        {
            switch (response)
            {
                // Approval is the popup's only action, labelled with the account verification
                // text, and it continues the same way whether permission was granted or denied.
                case CTConfirmationResponse.Approved:
                    IsUpdatePermissionsButtonEnabled = false;

                    // The user context's pin-lock state is passed as a parameter when the next
                    // view model is resolved from the container.
                    var enterUserInfoPage = DIContainer.Instance.Resolve<EnterUserInformationViewModel>(_userContext.IsPinLocked().ToDIParameter());
                    var enterUserInfoRootPage = PageResolver.ResolvePage(enterUserInfoPage);
                    // Assigning MainPage replaces the whole current navigation stack, including
                    // this page, instead of pushing onto it.
                    Application.Current.MainPage = new CTNavigationPage(enterUserInfoRootPage);
                    break;
                // Denial and any other response change nothing.
                case CTConfirmationResponse.Denied:
                    break;
                default:
                    break;
            }

            // All the work here is synchronous, so a completed task satisfies the popup's callback
            // signature.
            return Task.CompletedTask;
        }

        public async Task SetPermissionAsync()
        {
            // Only an exact Granted status counts as success; Denied, Restricted, Unknown or any
            // other status produces the denied wording.
            var success = await _locationService.UpdateLocationPermissionAsync() == PermissionStatus.Granted;

            var popup = new CTConfirmationPopup(new CTConfirmationPopupViewModel(PopupConfirmation)
            {
                Title = $"{LocalizedString(nameof(Global.Permission))} {(success ? LocalizedString(nameof(Global.Granted)) : LocalizedString(nameof(Global.Denied)))}!",
                Message = $"{LocalizedString(nameof(Global.TheLocationPermissionIs))} {(success ? LocalizedString(nameof(Global.Granted)) : LocalizedString(nameof(Global.Denied)))}, {LocalizedString(nameof(Global.YouCanChangeLocationPermissionLater))}",
                ButtonWidth = 180,
                ApprovalButtonText = LocalizedString(nameof(Global.AccountVerification)),
            });
            // Pushed modally and without animation onto the navigation page from the base class.
            await NavPage.PushModalAsync(popup, false);
        }
    }
}
