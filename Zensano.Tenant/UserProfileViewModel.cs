/*
 * Backs the tenant profile screen by exposing one command per profile menu entry. Each command
 * builds the next screen's view model, turns it into a page through PageResolver and pushes it on
 * NavPage. Most target view models come from DIContainer.Instance, while the account screen's is
 * constructed directly with the injected permission service. The tenant parking flag is read from
 * the property lookup service once, in the constructor, and kept in a bindable property.
 * UserProfilePage is the empty partial page class typed to this view model.
 */
using Autofac;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Common;
using Zensano.Tenant.Mobile.Core;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class UserProfilePage : BindableNavigablePage<UserProfileViewModel>
    {
    }

    public class UserProfileViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        private readonly ILookupPropertyService _lookupPropertyService;
        private readonly IPermissionService _permissionService;
        private bool _isTenantParkingEnabled;

        public UserProfileViewModel(
            ILookupPropertyService lookupPropertyService,
            IPermissionService permissionService)
        {
            _lookupPropertyService = lookupPropertyService;
            _permissionService = permissionService;

            // All commands are created here and never replaced, so the get-only properties keep
            // returning the same instances for the life of the view model.
            LanguageSettingsCommand = new AsyncCommand(LanguageSettingsCommandAsync);
            MyPropertiesCommand = new AsyncCommand(GoToMyPropertiesAsync);
            MyVehiclesCommand = new AsyncCommand(GoToMyVehiclesAsync);
            EditPersonalDataCommand = new AsyncCommand(GoToEditPersonalDataAsync);
            NotificationsCommand = new AsyncCommand(GoToNotificationsAsync);
            EditPermissionsCommand = new AsyncCommand(GoToPermissionsAsync);
            ResetPinCommand = new AsyncCommand(GoToResetPinAsync);
            LogOutCommand = new AsyncCommand(HandleLogOutCommandAsync);
            TestPageCommand = new AsyncCommand(HandleTestPageCommandAsync);
            ParkingPaymentDetailsCommand = new AsyncCommand(ParkingPaymentDetailsCommandAsync);

            // Read only once, at construction. A later change in the lookup service is not picked
            // up unless something sets this property again.
            IsTenantParkingEnabled = _lookupPropertyService.GetPropertyIsTenantParkingEnabled();
        }

        public bool IsTenantParkingEnabled
        {
            get => _isTenantParkingEnabled;
            set => SetProperty(ref _isTenantParkingEnabled, value);
        }

        public ICommand ParkingPaymentDetailsCommand { get; }
        public ICommand LanguageSettingsCommand { get; }
        public ICommand EditPermissionsCommand { get; }
        public ICommand EditPersonalDataCommand { get; }

        // Set to true in order to see the "TEST" options under user profile
        public bool IsAppInDebugMode => false;

        public override string LeftIcon => Images.BlueLeftArrow18;
        public override System.EventHandler LeftIconClick => null;
        public override Color LeftIconColor => Color.Default;
        public ICommand LogOutCommand { get; }
        public ICommand MyPropertiesCommand { get; }
        public ICommand MyVehiclesCommand { get; }
        public ICommand NotificationsCommand { get; }

        [LocalizedString]
        public override string PageTitle => LocalizedString("UserProfile");

        public ICommand ResetPinCommand { get; }

        [LocalizedString]
        public string SupportText => LocalizedString("NeedHelpMissingFeature") + " support@helpdesk.example";

        public ICommand TestPageCommand { get; }

        private async Task GoToEditPersonalDataAsync()
        {
            // Constructed directly with the permission service this view model received, unlike
            // the other targets, which come from DIContainer.
            var vm = new AccountViewModel(_permissionService);
            // ResolvePage throws InvalidOperationException for unmapped types, so every target
            // view model in this class needs a branch in PageResolver.ResolvePage.
            Page page = PageResolver.ResolvePage(vm);
            await NavPage.PushPageAsync(page);
        }

        private async Task GoToMyPropertiesAsync()
        {
            // Resolved each time the command runs, so each tap gets whatever instance the
            // container's registration for MyPropertiesViewModel yields.
            var vm = DIContainer.Instance.Resolve<MyPropertiesViewModel>();
            Page page = PageResolver.ResolvePage(vm);
            await NavPage.PushPageAsync(page);
        }

        private async Task GoToMyVehiclesAsync()
        {
            var vm = DIContainer.Instance.Resolve<MyVehiclesViewModel>();
            Page page = PageResolver.ResolvePage(vm);
            await NavPage.PushPageAsync(page);
        }

        private async Task GoToNotificationsAsync()
        {
            var vm = DIContainer.Instance.Resolve<NotificationsViewModel>();
            Page page = PageResolver.ResolvePage(vm);
            await NavPage.PushPageAsync(page);
        }

        private async Task GoToPermissionsAsync()
        {
            var vm = DIContainer.Instance.Resolve<EditPermissionsViewModel>();
            Page page = PageResolver.ResolvePage(vm);
            await NavPage.PushPageAsync(page);
        }

        private async Task GoToResetPinAsync()
        {
            var vm = DIContainer.Instance.Resolve<ResetPinViewModel>();
            Page page = PageResolver.ResolvePage(vm);
            await NavPage.PushPageAsync(page);
        }

        private async Task HandleLogOutCommandAsync()
        {
            var vm = DIContainer.Instance.Resolve<LogOutViewModel>();
            Page page = PageResolver.ResolvePage(vm);
            await NavPage.PushPageAsync(page);
        }

        private async Task HandleTestPageCommandAsync()
        {
            TestPageViewModel testPageViewModel = DIContainer.Instance.Resolve<TestPageViewModel>();
            Page testPage = PageResolver.ResolvePage(testPageViewModel);
            await NavPage.PushPageAsync(testPage);
        }

        private async Task ParkingPaymentDetailsCommandAsync()
        {
            var vm = DIContainer.Instance.Resolve<ParkingPaymentDetailsViewModel>();
            Page page = PageResolver.ResolvePage(vm);
            await NavPage.PushPageAsync(page);
        }

        private async Task LanguageSettingsCommandAsync()
        {
            LanguageSettingsViewModel vm = DIContainer.Instance.Resolve<LanguageSettingsViewModel>();
            Page page = PageResolver.ResolvePage(vm);
            await NavPage.PushPageAsync(page);
        }
    }
}
