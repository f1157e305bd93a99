/*
 * Builds the app's Autofac container once, on the first read of Instance, and hands out resolved
 * objects from it. Builder registers a factory for the navigation page, the App type, and then the
 * utilities, services and view models. Nothing is constructed until something is resolved, and at
 * that point Autofac fills constructor parameters from these registrations. Types marked
 * SingleInstance are shared by every resolve from the container, while the rest get a fresh object
 * per resolve.
 */
using Autofac;
using Zensano.Tenant.Core.Security;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Services;
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Data.Storage;
using Zensano.Tenant.Domain.Common;
using Xamarin.Forms;
using Zensano.Tenant.Controls.Compound;

namespace Zensano.Tenant
{
    /// <summary>
    /// The instance members only forward to the static container, so every DIContainer object
    /// resolves from the same shared Instance.
    /// </summary>
    public class DIContainer
    {
        /// <summary>
        /// Null until Instance is first read; after that it holds the one built container, which
        /// every later read reuses.
        /// </summary>
        static IContainer _instance;

        /// <summary>
        /// Collects all registrations into a new ContainerBuilder. It is called only from Instance,
        /// and only while _instance is still null.
        /// </summary>
        static ContainerBuilder Builder()
        {
            var builder = new ContainerBuilder();

            // The lambda runs at each resolve and reads the current MainPage. The as-cast gives
            // null unless MainPage is a CTNavigationPage, so resolve INavigationPage only after
            // the app has set that page.
            builder.Register(ctx => Application.Current.MainPage as CTNavigationPage).As<INavigationPage>();

            // Registered as itself, so App can be resolved with its own constructor dependencies
            // injected.
            builder.RegisterType<App>().AsSelf();

            // The three groups register different services, so their order changes nothing here.
            // Order matters only where one service is registered twice, because Autofac uses the
            // last registration as the default.
            RegisterUtilities(ref builder);
            RegisterServices(ref builder);
            RegisterViewModels(ref builder);

            return builder;
        }

        /// <summary>
        /// Several interface-to-type pairs below are listed twice, each time with the same
        /// lifetime. For a plain resolve Autofac returns the last one, so both lines give the same
        /// result.
        /// </summary>
        static void RegisterServices(ref ContainerBuilder builder)
        {
            // Without SingleInstance, each resolve of IAccountService builds a new AccountService.
            // The same holds for IChatService, IHostConnectivityUtil and IPinViewModelFacade.
            builder.RegisterType<AccountService>().As<IAccountService>();
            // With SingleInstance, the first resolve creates the object and every later resolve
            // from this container returns that same object, so its state is shared app-wide.
            builder.RegisterType<BroadcastService>().As<IBroadcastService>().SingleInstance();
            builder.RegisterType<ButterflyMXService>().As<IButterflyMXService>().SingleInstance();
            builder.RegisterType<UserService>().As<IUserService>().SingleInstance();
            builder.RegisterType<RentService>().As<IRentService>().SingleInstance();
            builder.RegisterType<TicketService>().As<ITicketService>().SingleInstance();
            builder.RegisterType<DocumentsService>().As<IDocumentsService>().SingleInstance();
            builder.RegisterType<ChatService>().As<IChatService>();
            builder.RegisterType<NotificationService>().As<INotificationService>().SingleInstance();
            builder.RegisterType<KeyboardService>().As<IKeyboardService>().SingleInstance();
            builder.RegisterType<LookupService>().As<ILookupService>().SingleInstance();
            builder.RegisterType<LookupDataService>().As<ILookupDataService>().SingleInstance();
            builder.RegisterType<LeaseService>().As<ILeaseService>().SingleInstance();
            builder.RegisterType<ContentModeratorService>().As<IContentModeratorService>().SingleInstance();
            builder.RegisterType<DocumentsService>().As<IDocumentsService>().SingleInstance();
            builder.RegisterType<FreshTicketService>().As<Domain.IFreshTicketService>().SingleInstance();
            builder.RegisterType<HostConnectivityUtil>().As<IHostConnectivityUtil>();
            builder.RegisterType<KeyboardService>().As<IKeyboardService>().SingleInstance();
            builder.RegisterType<LeaseService>().As<ILeaseService>().SingleInstance();
            builder.RegisterType<LookupDataService>().As<ILookupDataService>().SingleInstance();
            builder.RegisterType<LookupService>().As<ILookupService>().SingleInstance();
            builder.RegisterType<LocationService>().As<ILocationService>().SingleInstance();
            builder.RegisterType<LocationSettings>().As<ILocationSettings>().SingleInstance();
            builder.RegisterType<LookupPropertyService>().As<ILookupPropertyService>().SingleInstance();
            builder.RegisterType<MyServices>().As<IMyServices>().SingleInstance();
            builder.RegisterType<NotificationService>().As<INotificationService>().SingleInstance();
            builder.RegisterType<Domain.Services.PermissionService>().As<Domain.Common.IPermissionService>().SingleInstance();
            builder.RegisterType<PinViewModelFacade>().As<IPinViewModelFacade>();
            builder.RegisterType<PropertyService>().As<IPropertyService>().SingleInstance();
            builder.RegisterType<PushNotificationService>().As<IPushNotificationService>().SingleInstance();
            builder.RegisterType<PushNotificationSettings>().As<IPushNotificationSettings>().SingleInstance();
            builder.RegisterType<RentService>().As<IRentService>().SingleInstance();
            builder.RegisterType<TicketService>().As<ITicketService>().SingleInstance();
            builder.RegisterType<UserContext>().As<IUserContext>().SingleInstance();
            builder.RegisterType<UserService>().As<IUserService>().SingleInstance();
            builder.RegisterType<UserSessionService>().As<IUserSessionService>().SingleInstance();
            builder.RegisterType<BmxSessionService>().As<IBmxSessionService>().SingleInstance();
            builder.RegisterType<FreshTicketService>().As<Domain.IFreshTicketService>().SingleInstance();
            builder.RegisterType<UserContext>().As<IUserContext>().SingleInstance();
            builder.RegisterType<PushNotificationSettings>().As<IPushNotificationSettings>().SingleInstance();
            builder.RegisterType<LocationService>().As<ILocationService>().SingleInstance();
            builder.RegisterType<LocationSettings>().As<ILocationSettings>().SingleInstance();
            builder.RegisterType<UrlQueryStringService>().As<IUrlQueryStringService>().SingleInstance();
            builder.RegisterType<InstantParkService>().As<IInstantParkService>().SingleInstance();
            builder.RegisterType<PaymentService>().As<IPaymentService>().SingleInstance();
            builder.RegisterType<PinViewModelFacade>().As<IPinViewModelFacade>();
            builder.RegisterType<HostConnectivityUtil>().As<IHostConnectivityUtil>();
            builder.RegisterType<Domain.Services.PermissionService>().As<Domain.Common.IPermissionService>().SingleInstance();
            builder.RegisterType<WeatherService>().As<IWeatherService>().SingleInstance();
            builder.RegisterType<LanguageService>().As<ILanguageService>().SingleInstance();
            builder.RegisterType<EventService>().As<Domain.IEventService>().SingleInstance();
        }

        /// <summary>
        /// Registers five helper interfaces, each as one shared instance that lives as long as the
        /// container.
        /// </summary>
        static void RegisterUtilities(ref ContainerBuilder builder)
        {
            // IPageResolver is what DIContainerExtensions.ResolvePage asks for when turning a view
            // model into a Page.
            builder.RegisterType<PageResolver>().As<IPageResolver>().SingleInstance();

            builder.RegisterType<ToastProvider>().As<IToastProvider>().SingleInstance();

            builder.RegisterType<LocalStorage>().As<ILocalStorage>().SingleInstance();

            builder.RegisterType<HttpService>().As<IHttpService>().SingleInstance();

            builder.RegisterType<SystemService>().As<ISystemService>().SingleInstance();
        }

        /// <summary>
        /// Most view models are registered as themselves without SingleInstance, so each resolve
        /// gives a fresh object and no state carries over between resolves. The SingleInstance ones
        /// keep their state for the container's lifetime.
        /// </summary>
        static void RegisterViewModels(ref ContainerBuilder builder)
        {
            builder.RegisterType<RootViewModel>();

            // TabBarViewModel, NavBarViewModel, ChatPageViewModel, HomePageViewModel and
            // MaintenancePageViewModel are shared: every consumer that resolves one of them gets
            // the same object.
            builder.RegisterType<TabBarViewModel>().SingleInstance();
            builder.RegisterType<CTNotificationViewModel>();
            builder.RegisterType<NavBarViewModel>().SingleInstance();

            builder.RegisterType<RentViewModel>();
            builder.RegisterType<ChatPageViewModel>().SingleInstance();
            builder.RegisterType<TaskReferenceViewModel>();
            builder.RegisterType<NotificationAttachmentsViewModel>();

            builder.RegisterType<AccountViewModel>();
            builder.RegisterType<AddVehicleViewModel>();
            builder.RegisterType<CTImageSourceChoosingPopupViewModel>();
            builder.RegisterType<EditPermissionsViewModel>();
            builder.RegisterType<EditVehicleViewModel>();
            builder.RegisterType<LogOutViewModel>();
            builder.RegisterType<MyPropertiesViewModel>();
            builder.RegisterType<MyVehiclesViewModel>();
            builder.RegisterType<NotificationsViewModel>();
            builder.RegisterType<ResetPinViewModel>();
            builder.RegisterType<UserProfileViewModel>();
            // CultureManager is registered as itself and shared, so every consumer resolves the
            // same instance.
            builder.RegisterType<CultureManager>().AsSelf().SingleInstance();
            builder.RegisterType<LanguageSettingsViewModel>();
            builder.RegisterType<TestPageViewModel>();
            builder.RegisterType<HomePageViewModel>().SingleInstance();
            builder.RegisterType<MaintenancePageViewModel>().SingleInstance();
            builder.RegisterType<RequestDetailsViewModel>();
            builder.RegisterType<MaintenanceNewRequestViewModel>();
            builder.RegisterType<MaintenanceCategoryListViewModel>();
            builder.RegisterType<RentPaymentViewModel>();
            builder.RegisterType<MyCasaViewModel>();
            builder.RegisterType<LeaseViewModel>();
            builder.RegisterType<LeaseInformationViewModel>();
            builder.RegisterType<MyServicesViewModel>();
            builder.RegisterType<EventsViewModel>();
            builder.RegisterType<EventDetailViewModel>();
            builder.RegisterType<AttendViewModel>();
            builder.RegisterType<AddGuestViewModel>();
            builder.RegisterType<SuccessfulEventAttendanceViewModel>();
            builder.RegisterType<InstantParkViewModel>();
            builder.RegisterType<InstantParkReceiptViewModel>();
            builder.RegisterType<InstantParkHistoryViewModel>();
            builder.RegisterType<VehiclePickingPopupViewModel>();
            builder.RegisterType<SuccessfulParkingPaymentViewModel>();
            builder.RegisterType<InstantParkTermsOfUseViewModel>();
            builder.RegisterType<ParkingPaymentDetailsViewModel>();
            builder.RegisterType<ButterflyMXViewModel>();
            builder.RegisterType<ButterflyKeychainDetailsViewModel>();
            builder.RegisterType<ButterflyKeychainCreateViewModel>();
            builder.RegisterType<ButterflyVirtualKeysViewModel>();
            builder.RegisterType<ButterflyOpenDoorViewModel>();
            builder.RegisterType<ButterflyVirtualKeyViewModel>();
            builder.RegisterType<ButterflyDoorReleasesViewModel>();
            builder.RegisterType<ButterflyVisitorPreviewViewModel>();
            builder.RegisterType<PermissionsViewModel>();
            builder.RegisterType<RegistrationWelcomeViewModel>();
            builder.RegisterType<EnterUserInformationViewModel>();
            builder.RegisterType<InvalidVerificationViewModel>();
            builder.RegisterType<SuccessfulVerificationViewModel>();
            builder.RegisterType<PinEnterViewModel>();
            builder.RegisterType<PinCreateViewModel>();
            builder.RegisterType<PinResetViewModel>();
            // Resolving IRegistrationManager returns whatever RegistrationManager.Instance holds
            // at that moment, not an object Autofac constructs.
            builder.Register((ctx) => RegistrationManager.Instance).As<IRegistrationManager>();
            builder.RegisterType<SelectDefaultPropertyViewModel>();
            builder.RegisterType<CTPropertyPopupViewModel>();
            builder.RegisterType<CTPreviewPageViewModel>();
            builder.RegisterType<ChooseLanguageViewModel>();
        }

        /// <summary>
        /// Builds the container lazily on the first read; later reads return the stored container
        /// without rebuilding it.
        /// </summary>
        public static IContainer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Builder().Build();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Forwards to the shared container. The parameters supply constructor arguments that the
        /// registrations cannot, such as those from ToDIParameter, which match by type.
        /// </summary>
        public T Resolve<T>(params Autofac.Core.Parameter[] ps)
        {
            return Instance.Resolve<T>(ps);
        }
    }
}
