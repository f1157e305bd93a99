/*
 * Drives the tenant home screen: it loads weather, feature flags, the rent balance and a
 * new-events indicator, exposes them as bindable properties, and routes the home tiles to tabs or
 * pushed pages. The constructor starts InitAsync on a background task and sets _isInitialized, so
 * the first OnAppearing skips a second load; later appearances reload through InitAsync.
 * OnAppearing also starts a five-second timer that advances CarouselPosition through the shared
 * carousel images. OnDisappearing clears the slider flag, which ends that timer on its next tick.
 */
using Autofac;
using Zensano.Data;
using Zensano.Data.Storage;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class HomePageViewModel : BaseViewModel
    {
        private bool _isThereNewEventsToSee;

        public bool IsThereNewEventsToSee
        {
            get => _isThereNewEventsToSee;
            set => SetProperty(ref _isThereNewEventsToSee, value);
        }

        /// <summary>
        /// Only the first InitAsync run can fill this, because TrySetResult ignores later results;
        /// it holds the ticket status whose abbreviation is "Open", or null when none matches.
        /// </summary>
        private TaskCompletionSource<MaintenanceTicketStatusLookup> tcsTicketOpenStatus = new TaskCompletionSource<MaintenanceTicketStatusLookup>();

        private readonly ILocalStorage _localStorage;
        private readonly ILookupService _lookupService;
        private readonly IRentService _rentService;
        private readonly IWeatherService _weatherService;
        private readonly ILookupPropertyService _lookupPropertyService;
        private readonly IEventService _eventService;
        private const char DegreeSymbol = '°';

        private string _cityName;

        public string CityName
        {
            get => _cityName;
            set => SetProperty(ref _cityName, value);
        }

        private string _temperature;

        public string Temperature
        {
            get => _temperature;
            set => SetProperty(ref _temperature, value);
        }

        private bool _isTenantParkingEnabled;

        public bool IsTenantParkingEnabled
        {
            get => _isTenantParkingEnabled;
            set => SetProperty(ref _isTenantParkingEnabled, value);
        }

        private bool _isButterflyMXEnabled;

        public bool IsButterflyMXEnabled
        {
            get => _isButterflyMXEnabled;
            set => SetProperty(ref _isButterflyMXEnabled, value);
        }

        private bool _isEventsEnabled;

        public bool IsEventsEnabled
        {
            get => _isEventsEnabled;
            set => SetProperty(ref _isEventsEnabled, value);
        }

        private ImageSource _weatherImage;

        public ImageSource WeatherImage
        {
            get => _weatherImage;
            set => SetProperty(ref _weatherImage, value);
        }

        private string _amountDue;
        private string _amountDueDate;
        private string _pastDue;
        private string _currentDue;

        private string _balances;

        /// <summary>
        /// Computed from the current property on every read, with no backing field, so
        /// LoadBalanceAsync raises its change by hand; a property label overrides the localized
        /// default, e.g. an empty RentPastDueLabel falls back to the localized text for the PastDue
        /// key, and the order current / past matches Balances.
        /// </summary>
        [LocalizedString]
        public string BalancesLabel
        {
            get
            {
                var currentProperty = _lookupPropertyService.GetCurrentProperty();
                string pastDueLabel = string.IsNullOrEmpty(currentProperty.RentPastDueLabel) ? LocalizedString(nameof(PastDue)) : currentProperty.RentPastDueLabel;
                string currentDueLabel = string.IsNullOrEmpty(currentProperty.RentCurrentDueLabel) ? LocalizedString(nameof(CurrentDue)) : currentProperty.RentCurrentDueLabel;
                return $"{currentDueLabel} / {pastDueLabel}";
            }
        }

        public string AmountDue
        {
            get => _amountDue;
            set => SetProperty(ref _amountDue, value);
        }

        public string AmountDueDate
        {
            get => _amountDueDate;
            set => SetProperty(ref _amountDueDate, value);
        }

        public string PastDue
        {
            get => _pastDue;
            set => SetProperty(ref _pastDue, value);
        }

        public string CurrentDue
        {
            get => _currentDue;
            set => SetProperty(ref _currentDue, value);
        }

        public string Balances
        {
            get => _balances;
            set => SetProperty(ref _balances, value);
        }

        /// <summary>
        /// Falls back to a new empty collection when the shared images are null, so bindings never
        /// see null.
        /// </summary>
        public ObservableCollectionFast<ImageSource> CarouselImagesList => ViewUtil.CarouselImages ?? new ObservableCollectionFast<ImageSource>();

        private int _carouselCounter = 0;
        private int _carouselPosition;

        public int CarouselPosition
        {
            get => _carouselPosition;
            set => SetProperty(ref _carouselPosition, value);
        }

        public ICommand GoToButterflyMXCommand { get; }
        public ICommand GoToChatCommand { get; }
        public ICommand GoToMaintenanceCommand { get; }
        public ICommand GoToRentCommand { get; }
        public ICommand GoToEventsCommand { get; }
        public ICommand ParkingCommand { get; }

        /// <summary>
        /// Set by the owner of the tab bar; GoToTab does nothing while it is null.
        /// </summary>
        public SelectTabDelegate GoToTabDelegate { get; set; }

        private bool _hasNoTickets;

        public bool HasNoTickets
        {
            get => _hasNoTickets;
            set => SetProperty(ref _hasNoTickets, value);
        }

        private bool _isAutoSliderActive;
        private bool _isInitialized;

        private bool _isInitialLaunch;

        public bool IsInitialLaunch
        {
            get => _isInitialLaunch;
            set => SetProperty(ref _isInitialLaunch, value);
        }

        private bool _isLoading;

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        private bool _loadingBalance;

        public bool LoadingBalance
        {
            get => _loadingBalance;
            set => SetProperty(ref _loadingBalance, value);
        }

        private string _logedUser;

        public string LogedUser
        {
            get => _logedUser;
            set => SetProperty(ref _logedUser, value);
        }

        private int _counterToCheckForNewEvents = 0;

        public HomePageViewModel(
            ILookupService lookupService,
            IRentService rentService,
            ILocalStorage localStorage,
            IWeatherService weatherService,
            ILookupPropertyService lookupPropertyService,
            IEventService eventService)
        {
            _lookupService = lookupService;
            _rentService = rentService;
            _localStorage = localStorage;
            _weatherService = weatherService;
            _lookupPropertyService = lookupPropertyService;
            _eventService = eventService;

            GoToChatCommand = new AsyncCommand(() => GoToTab(TabItemType.Chat));
            GoToRentCommand = new AsyncCommand(() => GoToTab(TabItemType.Rent));
            GoToMaintenanceCommand = new AsyncCommand(() => GoToTab(TabItemType.Maintenance));
            ParkingCommand = new AsyncCommand(ParkingPageHandle);
            GoToButterflyMXCommand = new AsyncCommand(() => GoToButterflyMXAsync());
            GoToEventsCommand = new AsyncCommand(() => GoToEventsAsync());

            // Fire-and-forget load; InitAsync catches its own failures and shows a toast, so
            // nothing escapes this task.
            Task.Run(async () =>
            {
                await InitAsync();
            });

            // Tells the first OnAppearing that a load is already under way, so it does not start a
            // second one.
            _isInitialized = true;
        }

        private async Task GoToButterflyMXAsync()
        {
            var viewModel = DIContainer.Instance.Resolve<ButterflyMXViewModel>();
            Page navPage = PageResolver.ResolvePage(viewModel);
            await NavPage.PushPageAsync(navPage, true);
        }

        private async Task GoToEventsAsync()
        {
            var viewModel = DIContainer.Instance.Resolve<EventsViewModel>();
            Page navPage = PageResolver.ResolvePage(viewModel);
            await NavPage.PushPageAsync(navPage, true);
        }

        private void CarouselAutoSlider()
        {
            // Guards against stacking timers when OnAppearing runs again while the slider is still
            // active.
            if (_isAutoSliderActive)
                return;

            _isAutoSliderActive = true;
            CarouselPosition = 0;
            _carouselCounter = 0;
            _counterToCheckForNewEvents = 0;

            // The callback's return value keeps the timer alive, so once OnDisappearing clears the
            // flag the timer stops at its next tick.
            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                if (_isAutoSliderActive)
                {
                    _carouselCounter = 0;
                    RefreshCarousel();
                }

                return _isAutoSliderActive;
            });
        }

        private void RefreshCarousel()
        {
            int tempCarouselPosition = CarouselPosition;

            // When the image list has been replaced, the property change is raised and the
            // position is set to Count so the wrap rule below restarts it at 0.
            if (ViewUtil.IsCarouselImagesListChanged)
            {
                ViewUtil.IsCarouselImagesListChanged = false;
                RaisePropertyChanged(nameof(CarouselImagesList));
                _carouselCounter = 0;
                tempCarouselPosition = CarouselImagesList?.Count ?? 0;
            }

            // Advances one slot and wraps to 0 at the last image, e.g. with 3 images position 1
            // becomes 2 and 2 becomes 0; with no images the result stays 0.
            tempCarouselPosition = (tempCarouselPosition < (CarouselImagesList?.Count ?? 0) - 1) ? ++tempCarouselPosition : 0;

            CarouselPosition = tempCarouselPosition;
        }

        /// <summary>
        /// Exceptions from the rent service propagate to InitAsync's catch, while finally still
        /// clears LoadingBalance.
        /// </summary>
        private async Task LoadBalanceAsync()
        {
            LoadingBalance = true;

            try
            {
                var balance = await _rentService.GetTenantBalanceAsync();

                // A null balance leaves both amounts null, so Balances becomes " / ".
                CurrentDue = balance?.CurrentDue.FormatUSCurrency(false);
                PastDue = balance?.PastDue.FormatUSCurrency(false);

                Balances = $"{CurrentDue} / {PastDue}";
                RaisePropertyChanged(nameof(BalancesLabel));
            }
            finally
            {
                LoadingBalance = false;
            }
        }

        /// <summary>
        /// Synchronous work wrapped in a completed task so it fits the AsyncCommand constructors.
        /// </summary>
        public Task GoToTab(TabItemType tabItem)
        {
            GoToTabDelegate?.Invoke(tabItem);

            return Task.CompletedTask;
        }

        public async Task InitAsync()
        {
            try
            {
                IsLoading = true;

                IsInitialLaunch = false;

                // Resets the chat and maintenance page state and selects the Home tab before any
                // awaited call, so these run even if a later load fails.
                var viewModel = DIContainer.Instance.Resolve<ChatPageViewModel>();
                viewModel.IsChatPageStarted = false;
                viewModel.SetChatToDefault();
                MaintenancePageViewModel.IsMaintenancePageStarted = false;

                DIContainer.Instance.Resolve<TabBarViewModel>().Selected = TabItemType.Home;

                // Each step runs in order, and the first exception skips all that follow and shows
                // the generic error toast, e.g. a weather failure leaves the flags, balance and
                // events unchanged.
                var statuses = await _lookupService.GetLookupAsync<MaintenanceTicketStatusLookup>();
                tcsTicketOpenStatus.TrySetResult(statuses.FirstOrDefault(s => s.Abrv.Equals("Open", StringComparison.InvariantCultureIgnoreCase)));

                await SetWeatherForecastDataAsync();

                IsEventsEnabled = _lookupPropertyService.GetPropertyIsRbcEventEnabled();

                IsTenantParkingEnabled = _lookupPropertyService.GetPropertyIsTenantParkingEnabled();

                IsButterflyMXEnabled = _lookupPropertyService.GetPropertyIsButterflyMXEnabled();

                await LoadBalanceAsync();
                RaisePropertyChanged(nameof(CarouselImagesList));

                // Queried only while false, so once it is true this method does not query again.
                if (!IsThereNewEventsToSee)
                {
                    IsThereNewEventsToSee = await _eventService.NewEventExists();
                }
            }
            catch
            {
                await ToastProvider.ShowGenericErrorToastAsync();
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task SetWeatherForecastDataAsync()
        {
            WeatherAPIDataDto weatherData = await _weatherService.GetWeatherAPIDataAsync();

            // Either missing level of the response gives the fixed placeholder text instead of a
            // city.
            CityName = weatherData?.LocationData?.Name ?? "---   -----";

            // One decimal place, e.g. 72.46 becomes "72.5°"; a missing reading gives "-.-°".
            Temperature = $"{weatherData?.WeatherData?.TemperatureFahrenheit.ToString("F1") ?? "-.-"}{DegreeSymbol}";

            // The scheme is prepended to the icon URL to build an absolute URI; if parsing fails,
            // uriImage is null and no image is shown.
            Uri.TryCreate("http:" + weatherData?.WeatherData?.WeatherCondition?.IconURL, UriKind.Absolute, out Uri uriImage);

            WeatherImage = uriImage is null ? null : ImageSource.FromUri(uriImage);
        }

        /// <summary>
        /// Runs as async void, so callers don't wait for the reload and the carousel timer starts
        /// only after it finishes.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Send(false.ToString(), "SetStatusBarToLight");

            // Both preference keys are removed each time the page appears, not only on the first
            // load.
            _localStorage.TryRemovePreferencesKey("VFC_LastName");
            _localStorage.TryRemovePreferencesKey("VFC_PhoneNumber");

            // The first appearance only clears the flag, since the constructor already started
            // InitAsync; every later appearance reloads.
            if (_isInitialized)
            {
                _isInitialized = false;
            }
            else
            {
                await InitAsync();
            }

            CarouselAutoSlider();
        }

        /// <summary>
        /// Clearing the slider flag ends the carousel timer, and IsLoading is reset so a load still
        /// running does not leave the page marked busy when it returns.
        /// </summary>
        public override void OnDisappearing()
        {
            _isAutoSliderActive = false;
            IsLoading = false;
            base.OnDisappearing();
        }

        public async Task ParkingPageHandle()
        {
            var viewModel = DIContainer.Instance.Resolve<InstantParkViewModel>();
            Page navPage = PageResolver.ResolvePage(viewModel);
            await NavPage.PushPageAsync(navPage, true);
        }

        /// <summary>
        /// Reloads on a background task without awaiting it, so the caller returns at once and a
        /// reload can overlap another running load.
        /// </summary>
        public void ReloadUI()
        {
            Task.Run(async () =>
            {
                await InitAsync();
            });
        }

        /// <summary>
        /// Signature GoToTabDelegate uses to ask its owner to switch tabs.
        /// </summary>
        public delegate void SelectTabDelegate(TabItemType type);
    }
}
