/*
 * Backs a screen of tenant feature tiles. Each time the screen appears, it reads three feature
 * flags from the property lookup service into bindable booleans. Each command resolves a view
 * model from the shared container, builds its page and pushes it onto the navigation stack. Before
 * opening their feature, the handlers first mark the tab bar's MyCasa push notifications as seen;
 * the direct path to the services page is the one exception. The services tile opens a disclaimer
 * popup instead of the page while the user's info asks for it.
 */
using Autofac;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Common;
using Zensano.Data.Security;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Rg.Plugins.Popup.Services;

namespace Zensano.Tenant
{
    public class MyCasaViewModel : BaseViewModel
    {
        private bool _isBusy;
        private bool _isButterflyMXEnabled;
        private bool _isTenantParkingEnabled;
        private bool _isEventsEnabled;
        private readonly ILookupPropertyService _lookupPropertyService;
        private readonly IEventService _eventService;
        private readonly IMyServices _myServices;
        private readonly IAccountService _accountService;
        private readonly IUserContext _userContext;
        
        /// <summary>
        /// Stores the injected services and creates each command once, so the commands exist before
        /// any binding reads them.
        /// </summary>
        public MyCasaViewModel(
            ILookupPropertyService lookupPropertyService,
            IEventService eventService,
            IMyServices myServices,
            IAccountService accountService,
            IUserContext userContext)
        {
            _myServices = myServices;
            _lookupPropertyService = lookupPropertyService;
            _eventService = eventService;
            _accountService = accountService;
            _userContext = userContext;

            MyLeaseCommand = new AsyncCommand(HandleMyLeaseCommand);
            MyServicesDisclaimerCommand = new AsyncCommand(HandleMyServicesDisclaimer);
            InstantParkCommand = new AsyncCommand(HandleInstantParkCommand);
            BMXCommand = new AsyncCommand(HandleBMXCommand);
            EventsCommand = new AsyncCommand(HandleEventsCommand);
        }

        public bool IsButterflyMXEnabled
        {
            get => _isButterflyMXEnabled;
            set => SetProperty(ref _isButterflyMXEnabled, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsTenantParkingEnabled
        {
            get => _isTenantParkingEnabled;
            set => SetProperty(ref _isTenantParkingEnabled, value);
        }

        public bool IsEventsEnabled
        {
            get => _isEventsEnabled;
            set => SetProperty(ref _isEventsEnabled, value);
        }

        public ICommand BMXCommand { get; }
        public ICommand InstantParkCommand { get; }
        public ICommand MyLeaseCommand { get; }
        public ICommand MyServicesDisclaimerCommand { get; }
        public ICommand EventsCommand { get; }

        /// <summary>
        /// Reloads the flags on every appearance rather than once, so a change to the property's
        /// settings shows the next time the screen is displayed.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            LoadData();
        }

        private void LoadData()
        {
            // The three lookups are synchronous with no awaits between them, so IsBusy becomes
            // true and returns to false within this same call.
            IsBusy = true;
            IsEventsEnabled = _lookupPropertyService.GetPropertyIsRbcEventEnabled();
            IsTenantParkingEnabled = _lookupPropertyService.GetPropertyIsTenantParkingEnabled();
            IsButterflyMXEnabled = _lookupPropertyService.GetPropertyIsButterflyMXEnabled();
            IsBusy = false;
        }

        /// <summary>
        /// The badge update is awaited first, so if it throws, the exception propagates and the
        /// page is never pushed; the same order holds in the handlers below.
        /// </summary>
        private async Task HandleBMXCommand()
        {
            await UpdateMyCasaTabbarBadge();

            var butterflyMXViewModel = DIContainer.Instance.Resolve<ButterflyMXViewModel>();
            var butterflyMXPage = PageResolver.ResolvePage(butterflyMXViewModel);
            await NavPage.PushPageAsync(butterflyMXPage, true);
        }

        private async Task HandleInstantParkCommand()
        {
            await UpdateMyCasaTabbarBadge();
            var instantParkViewModel = DIContainer.Instance.Resolve<InstantParkViewModel>();
            var instantParkView = PageResolver.ResolvePage(instantParkViewModel);
            await NavPage.PushPageAsync(instantParkView, true);
        }

        private async Task HandleMyLeaseCommand()
        {
            await UpdateMyCasaTabbarBadge();

            // The lease page is constructed directly around its resolved view model rather than
            // through PageResolver.
            var leaseView = new LeaseView(DIContainer.Instance.Resolve<LeaseViewModel>());
            await NavPage.PushPageAsync(leaseView, true);
        }
        private async Task HandleEventsCommand()
        {
            await UpdateMyCasaTabbarBadge();

            var eventsViewModel = DIContainer.Instance.Resolve<EventsViewModel>();
            var eventView = PageResolver.ResolvePage(eventsViewModel);
            await NavPage.PushPageAsync(eventView, true);
        }

        /// <summary>
        /// Branches on the user info's ShowServicesDisclaimer flag. When it is set, the badge is
        /// cleared and the disclaimer popup opens with the same services and user context this view
        /// model holds. Otherwise the services page opens directly, without touching the badge.
        /// </summary>
        private async Task HandleMyServicesDisclaimer()
        {
            if (_userContext.GetUserInfo().ShowServicesDisclaimer)
            {
                await UpdateMyCasaTabbarBadge();
                var popupViewModel = new MyServicesDisclaimerPopupViewModel(_myServices, _userContext);
                await PopupNavigation.Instance.PushAsync(new MyServicesDisclaimerPopup(popupViewModel), true);
            }
            else
            {
                var myServicesPage = new MyServicesPage(DIContainer.Instance.Resolve<MyServicesViewModel>());
                await NavPage.PushPageAsync(myServicesPage, true);
            }
        }

        
        /// <summary>
        /// Shared by every handler. It resolves the tab bar view model from the container on each
        /// call and marks MyCasa notifications as seen through it.
        /// </summary>
        private async Task UpdateMyCasaTabbarBadge()
        {
            var tabbarViewModel = DIContainer.Instance.Resolve<TabBarViewModel>();
            await tabbarViewModel.MarkPushNotificationAsSeen(TabItemType.MyCasa);
        }
    }
}
