/*
 * Drives a screen where a tenant picks a date range and vehicles, sees a price, and books parking.
 * On appearing it loads passes and the price config through the parking service, which fills the
 * per-day price texts and SortedPrices. Two popups report back through callbacks:
 * CalendarPopupClosed stores the chosen range and OnVehiclesSelected stores the vehicles. Each
 * callback recomputes ProceedAvailable and, through ProcessPayButtonTitle, the priced Pay label.
 * PayReservationAsync then checks spot availability and opens the receipt page with the stored
 * range and vehicles.
 */
using Autofac;
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Switch;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Models;

namespace Zensano.Tenant
{
    /// <summary>
    /// Shares _hasPushedPage with its base class: commands that navigate away set it, so returning
    /// to this page skips one reload.
    /// </summary>
    public class InstantParkViewModel : BaseInstantParkViewModel
    {
        private readonly Domain.ILookupPropertyService _lookupPropertyService;
        private readonly IInstantParkService _instantParkService;
        private readonly IUserContext _userContext;

        /// <summary>
        /// The default range spans seven calendar days, since day counts include both ends; the
        /// calendar popup opens on this range until the user picks another.
        /// </summary>
        private DateTime _selectedStartDate = DateTime.Today;
        private DateTime _selectedEndDate = DateTime.Today.AddDays(6);
        private string _durationTime;
        private string _payButtonTitle;
        private bool _datesAreSelected;
        private bool _vehiclesAreSelected;
        private bool _hasParkingPasses;
        /// <summary>
        /// A fraction, not a percent: LoadData multiplies it by 100 for display, and
        /// ProcessPayButtonTitle adds price times this value.
        /// </summary>
        private decimal _propertyTaxRate = decimal.Zero;
        private bool _hasTaxRate;
        private bool _isTenantParkingEnabled = false;
        private bool _proceedAvailable = false;
        private string _dailyPricing;
        private string _weeklyPricing;
        private string _biweeklyPricing;
        private string _monthlyPricing;
        private string _startTimeWarning;
        private string _taxDetails;

        public InstantParkViewModel(IInstantParkService instantParkService, Domain.ILookupPropertyService lookupPropertyService, IUserContext userContext)
        {
            _instantParkService = instantParkService;
            _lookupPropertyService = lookupPropertyService;
            _userContext = userContext;

            ChooseParkingTimeCommand = new AsyncCommand(ChooseParkingTimeAsync);
            InstantParkHistoryCommand = new AsyncCommand(InstantParkHistoryAsync);
            InstantParkingOverviewCommand = new AsyncCommand(InstantParkingOverviewAsync);
            PayReservationCommand = new AsyncCommand(PayReservationAsync);
            PickVehiclesCommand = new AsyncCommand(PickVehiclesAsync);
            ActiveParkingPasses = new ObservableCollectionFast<BindableParkingPass>();
            SelectedVehicles = new ObservableCollectionFast<BindableVehicle>();
            // A missing current property leaves parking disabled and the tax rate at zero, so no
            // tax text is shown.
            IsTenantParkingEnabled = _lookupPropertyService.GetCurrentProperty()?.IsTenantAppParkingEnabled ?? false;
            PropertyTaxRate = _lookupPropertyService.GetCurrentProperty()?.PropertyTaxRate ?? decimal.Zero;
            PayButtonTitle = LocalizedString("Pay");
            // Starts empty so ProcessPayButtonTitle and PayReservationAsync can enumerate it
            // before any prices load.
            SortedPrices = new List<InstantParkPrice>();
        }

        [LocalizedString]
        public string StartTimeWarning
        {
            get
            {
                return _startTimeWarning;
            }
            set
            {
                SetProperty(ref _startTimeWarning, value);
            }
        }

        [LocalizedString]
        public string DailyPricing
        {
            get
            {
                return _dailyPricing;
            }
            set
            {
                SetProperty(ref _dailyPricing, value);
            }
        }

        [LocalizedString]
        public string WeeklyPricing
        {
            get
            {
                return _weeklyPricing;
            }
            set
            {
                SetProperty(ref _weeklyPricing, value);
            }
        }

        [LocalizedString]
        public string BiweeklyPricing
        {
            get
            {
                return _biweeklyPricing;
            }
            set
            {
                SetProperty(ref _biweeklyPricing, value);
            }
        }

        [LocalizedString]
        public string MonthlyPricing
        {
            get
            {
                return _monthlyPricing;
            }
            set
            {
                SetProperty(ref _monthlyPricing, value);
            }
        }

        /// <summary>
        /// True only when both a date range and at least one vehicle are selected;
        /// PayReservationAsync does nothing while it is false.
        /// </summary>
        public bool ProceedAvailable
        {
            get
            {
                return _proceedAvailable;
            }
            set
            {
                SetProperty(ref _proceedAvailable, value);
            }
        }

        public bool IsTenantParkingEnabled
        {
            get
            {
                return _isTenantParkingEnabled;
            }
            set
            {
                SetProperty(ref _isTenantParkingEnabled, value);
            }
        }

        public decimal PropertyTaxRate
        {
            get
            {
                return _propertyTaxRate;
            }
            set
            {
                SetProperty(ref _propertyTaxRate, value);
            }
        }

        public bool HasTaxRate
        {
            get
            {
                return _hasTaxRate;
            }
            set
            {
                SetProperty(ref _hasTaxRate, value);
            }
        }

        public string DurationTime
        {
            get { return _durationTime; }
            set
            {
                SetProperty(ref _durationTime, value);
            }
        }

        public string TaxDetails
        {
            get { return _taxDetails; }
            set
            {
                SetProperty(ref _taxDetails, value);
            }
        }

        public bool HasParkingPasses
        {
            get { return _hasParkingPasses; }
            set
            {
                SetProperty(ref _hasParkingPasses, value);
            }
        }

        [LocalizedString]
        public string PayButtonTitle
        {
            get
            {
                return _payButtonTitle;
            }
            set
            {
                SetProperty(ref _payButtonTitle, value);
            }
        }

        public bool DatesAreSelected
        {
            get
            {
                return _datesAreSelected;
            }
            set
            {
                SetProperty(ref _datesAreSelected, value);
            }
        }

        /// <summary>
        /// Set from OnVehiclesSelected to whether the popup returned any vehicle marked selected.
        /// </summary>
        public bool VehiclesAreSeleced
        {
            get
            {
                return _vehiclesAreSelected;
            }
            set
            {
                SetProperty(ref _vehiclesAreSelected, value);
            }
        }

        /// <summary>
        /// Plain auto-properties that raise no change events, so code that replaces these
        /// collections calls RaisePropertyChanged itself.
        /// </summary>
        public IEnumerable<InstantParkPrice> SortedPrices { get; set; }
        public ObservableCollectionFast<BindableParkingPass> ActiveParkingPasses { get; set; }
        public ObservableCollectionFast<BindableVehicle> SelectedVehicles { get; set; }

        public ICommand ChooseParkingTimeCommand { get; }
        public ICommand InstantParkHistoryCommand { get; }
        public ICommand InstantParkingOverviewCommand { get; }
        public ICommand PayReservationCommand { get; }
        public ICommand PickVehiclesCommand { get; }

        public override string LeftIcon => Images.BlueLeftArrow18;
        public override EventHandler LeftIconClick => null;
        public override Color LeftIconColor => Color.Default;

        [LocalizedString]
        public override string PageTitle => LocalizedString(nameof(Global.InstantPark));

        /// <summary>
        /// async void, so the base call runs first and LoadData's own catch is what keeps load
        /// failures from escaping.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();

            // The flag is consumed here, so only the first appearance after a pushed page skips
            // reloading; later appearances reload.
            if (_hasPushedPage)
            {
                _hasPushedPage = false;
                return;
            }

            await LoadData();
        }

        private void OnVehiclesSelected(List<BindableVehicle> vehicles)
        {
            // A new collection is assigned rather than cleared, and the setter does not notify,
            // hence the explicit RaisePropertyChanged below.
            SelectedVehicles = new ObservableCollectionFast<BindableVehicle>();
            var list = vehicles.Where(v => v.IsSelected).ToList();
            // Tapping a vehicle's description reopens the picker, and a blank description falls
            // back to the licence plate.
            list.ForEach(v => v.DescriptionTapped = PickVehiclesCommand);
            list.ForEach(v => v.Description = string.IsNullOrEmpty(v.Description) ? v.LicencePlate : v.Description);
            SelectedVehicles.AddRange(list);
            RaisePropertyChanged(nameof(SelectedVehicles));
            VehiclesAreSeleced = list.Any();

            // The price is only refreshed when dates are also set; otherwise the label keeps
            // whatever the calendar callback last wrote.
            ProceedAvailable = DatesAreSelected && VehiclesAreSeleced;
            if (ProceedAvailable)
            {
                // Inclusive day count: a start and end six days apart give 6 + 1 = 7 days.
                var dateDifference = (int)(_selectedEndDate - _selectedStartDate).TotalDays + 1;
                ProcessPayButtonTitle(dateDifference);
            }
        }

        private async Task CalendarPopupClosed(CalendarRangePickerResult calendarPickerResult)
        {
            // Runs when the calendar popup closes; a success with both dates either rejects or
            // stores the range, and every other result clears the date selection.
            if (calendarPickerResult.IsSuccess && calendarPickerResult.SelectedStartDate.HasValue && calendarPickerResult.SelectedEndDate.HasValue)
            {
                // The end may be at most 28 days after the start, which is 29 days counting both
                // ends; a later end resets the selection and shows a limit toast.
                var lastParkingDate = calendarPickerResult.SelectedStartDate.Value.Date.AddDays(28);
                if (calendarPickerResult.SelectedEndDate.Value.Date > lastParkingDate)
                {
                    DurationTime = string.Empty;
                    DatesAreSelected = false;
                    // The picker result's own dates are nulled as well as this view model's state.
                    calendarPickerResult.SelectedStartDate = null;
                    calendarPickerResult.SelectedEndDate = null;
                    ProceedAvailable = false;

                    await ToastProvider.ShowCustomErrorToastAsync(LocalizedString("ParkingReservationLimit"), true);
                    return;
                }

                _selectedStartDate = calendarPickerResult.SelectedStartDate.Value;
                _selectedEndDate = calendarPickerResult.SelectedEndDate.Value;

                var dateDifference = _selectedEndDate - _selectedStartDate;
                var dateDifferenceInt = (int)dateDifference.TotalDays;
                // A single-day range shows one date; otherwise both ends are shown in
                // month/day/year form.
                DurationTime = _selectedStartDate != _selectedEndDate
                    ? $"{_selectedStartDate:MM/dd/yyyy} - {_selectedEndDate:MM/dd/yyyy}"
                    : $"{_selectedStartDate:MM/dd/yyyy}";
                DatesAreSelected = true;
                ProceedAvailable = DatesAreSelected && VehiclesAreSeleced;
                // Pre-increment turns the gap into the inclusive day count before pricing; this
                // runs even when no vehicles are chosen yet.
                ProcessPayButtonTitle(++dateDifferenceInt);
                return;
            }
            else if (!calendarPickerResult.SelectedStartDate.HasValue || !calendarPickerResult.SelectedEndDate.HasValue)
            {
                ProceedAvailable = false;
            }

            PayButtonTitle = LocalizedString("Pay");
            DatesAreSelected = false;
        }

        /// <summary>
        /// Picks a per-day rate from SortedPrices by day count and multiplies it by the days, then
        /// adds tax. It needs at least four entries and uses only indexes 1 to 3; with fewer it
        /// shows plain Pay.
        /// </summary>
        private void ProcessPayButtonTitle(int numberOfDays)
        {
            var sortedPrices = SortedPrices.ToArray();
            decimal price;

            if (sortedPrices.Length < 4)
            {
                PayButtonTitle = LocalizedString("Pay");
                return;
            }

            // Under 7 days uses index 3, 7 to 13 days index 2, and 14 or more index 1. For example
            // 10 days at a rate of 5 gives 50, and a tax rate of 0.08 then gives 54.
            if (numberOfDays < 7)
                price = sortedPrices[3].Price * numberOfDays;
            else if (numberOfDays >= 14)
                price = sortedPrices[1].Price * numberOfDays;
            else
                price = sortedPrices[2].Price * numberOfDays;

            var taxAddedPrice = price + (price * PropertyTaxRate);
            PayButtonTitle = $"{LocalizedString("Pay")} {taxAddedPrice.FormatUSCurrency(false)}";
            RaisePropertyChanged(nameof(PayButtonTitle));
        }

        private async Task ChooseParkingTimeAsync()
        {
            // A null result is treated as a load failure; an empty list just opens the calendar
            // with no marked days.
            var unavailableDates = await _instantParkService.GetUnavailableParkingSpotsAsync();
            if (unavailableDates == null)
            {
                await ToastProvider.ShowErrorToastAsync(LocalizedString("LoadingParkingSpotsError"), true);
                return;
            }

            var specialDates = new Xamarin.Plugin.Calendar.Models.EventCollection();

            // Each unavailable date becomes a red calendar event; repeated dates are skipped
            // because each date can be a key only once.
            foreach (var date in unavailableDates)
            {
                if (!specialDates.ContainsKey(date))
                {
                    var calendarDay = new DayEventCollection<AdvancedEventModel>(Color.Red, Color.Red);
                    specialDates.Add(date, calendarDay);
                }
            }
     
            // The popup starts on the stored range and hands its result to CalendarPopupClosed
            // when it closes.
            var calendarVM = new CalendarViewModel(specialDates, new StartEndDatetime {StartTime = _selectedStartDate, EndTime = _selectedEndDate }, CalendarPopupClosed);

            await PopupNavigation.Instance.PushAsync(new CalendarPopup(calendarVM));
        }

        private async Task InstantParkHistoryAsync()
        {
            // Set before navigating so OnAppearing skips one reload when this page is shown again.
            _hasPushedPage = true;
            var viewModel = DIContainer.Instance.Resolve<InstantParkHistoryViewModel>();
            var page = PageResolver.ResolvePage(viewModel);
            await NavPage.PushPageAsync(page);
        }

        private async Task InstantParkingOverviewAsync()
        {
            // The flag is set even when no pass loads and no page is pushed, so the next
            // appearance still skips one reload.
            IsBusy = true;
            _hasPushedPage = true;

            // Resolved without a reservation range or vehicles; the receipt page opens only if
            // LoadParkingPassData finds a pass.
            var viewModel = InstantParkReceiptViewModel.ResolveInstance(false, default, null, null);
            await viewModel.LoadParkingPassData();

            if (viewModel.ParkingPass != null)
            {
                var page = PageResolver.ResolvePage(viewModel);
                await NavPage.PushPageAsync(page);

            }

            IsBusy = false;
        }

        /// <summary>
        /// Loads passes and price config, fills the price and tax texts, and lists passes still
        /// active; any exception clears IsBusy and shows a price-load error toast.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                this.ParkingIconFrameIsVisible = true;
                IsBusy = true;

                // Replaced before awaiting so passes from a previous load are not kept.
                ActiveParkingPasses = new ObservableCollectionFast<BindableParkingPass>();

                var parkingPasses = await _instantParkService.GetParkingPassesAsync();
                var instantParkConfig = await _instantParkService.GetInstantParkConfigAsync();

                // The same StartHour is printed at both ends of the validity text, with an AM
                // suffix.
                StartTimeWarning = $"{LocalizedString("ParkingPassIsValidFrom")} {instantParkConfig.StartHour}AM {LocalizedString("To")} {instantParkConfig.StartHour}AM";

                // Must run before any pay label is computed, since it fills SortedPrices.
                await ProcessPrices(instantParkConfig);

                HasTaxRate = PropertyTaxRate != decimal.Zero;
                this.RaisePropertyChanged(nameof(HasTaxRate));

                if (HasTaxRate)
                {
                    // The rate is shown as a percent with up to seven decimals, so 0.0825 reads as
                    // 8.25%.
                    TaxDetails = LocalizedString("AdditionalTaxRateOf") + " " + (PropertyTaxRate * 100).ToString("0.#######") + "% " + LocalizedString("ToBeApplied");
                    this.RaisePropertyChanged(nameof(TaxDetails));
                }

                // Keeps passes ending at or after today's UTC midnight plus StartHour; with
                // StartHour 6, a pass that ended at 05:00 UTC today is dropped.
                var activeParkingPasses = parkingPasses
                    .Where(p => p.EndTime >= DateTime.UtcNow.Date.AddHours(instantParkConfig.StartHour))
                    .ToList()
                    .Select(i => new BindableParkingPass(i, OnParkingPassTappedAsync))
                    .ToList();

                ActiveParkingPasses.AddRange(activeParkingPasses);
                HasParkingPasses = ActiveParkingPasses.Any();
                RaisePropertyChanged(nameof(ActiveParkingPasses));

                IsBusy = false;
            }
            catch
            {
                IsBusy = false;
                await ToastProvider.ShowErrorToastAsync(LocalizedString("LoadingParkingPricesError"), false);
            }
        }

        /// <summary>
        /// Errors here show a toast without throwing, so LoadData carries on and SortedPrices keeps
        /// its earlier value, empty on a first load.
        /// </summary>
        private async Task ProcessPrices(InstantParkConfig priceDetails)
        {
            if (priceDetails != null)
            {
                // All three per-day prices are required; the monthly text is not set here.
                if (priceDetails.DailyPerDay == null || priceDetails.WeeklyPerDay == null || priceDetails.BiweeklyPerDay == null)
                {
                    await ToastProvider.ShowErrorToastAsync(LocalizedString("LoadingParkingPricesError"), false);
                    return;
                }

                SortedPrices = priceDetails.SortedPrices;
                DailyPricing = $"${priceDetails.DailyPerDay.Price} / {LocalizedString("Day")}";
                WeeklyPricing = $"${priceDetails.WeeklyPerDay.Price} / {LocalizedString("Day")}";
                BiweeklyPricing = $"${priceDetails.BiweeklyPerDay.Price} / {LocalizedString("Day")}";
            }
            else
            {
                await ToastProvider.ShowErrorToastAsync(LocalizedString("LoadingParkingPricesError"), false);
            }
        }

        private async Task PayReservationAsync()
        {
            // The empty-price check runs before the ProceedAvailable check, so missing prices
            // always give a toast even when nothing is selected.
            if (!SortedPrices.Any())
            {
                await ToastProvider.ShowErrorToastAsync(LocalizedString("LoadingParkingPricesError"), true);
                return;
            }

            if (!ProceedAvailable)
                return;

            IsBusy = true;
            var startEndTime = new StartEndDatetime { StartTime = _selectedStartDate, EndTime = _selectedEndDate };
            var selectedVehicleIds = SelectedVehicles.Select(p => p.Id).ToList();

            var createParkingReservationArgs = new CreateTenantInstantParkReservationArgs
            {
                TenantInstantParkReservation = new TenantInstantParkReservation
                {
                    StartTime = startEndTime.StartTime,
                    EndTime = startEndTime.EndTime,
                    PropertyId = _userContext.GetCurrentPropertyId().Value,
                },
                VehicleIds = selectedVehicleIds,
            };

            // The server is asked about availability again here, since the calendar only marked
            // dates that were unavailable when it opened.
            var available = await _instantParkService.CheckIfSpotsAreAvailableAsync(createParkingReservationArgs);

            // IsBusy is cleared on this early return and after navigating.
            if (!available)
            {
                await ToastProvider.ShowErrorToastAsync(LocalizedString("NotEnoughParkingSpotsError"), true);
                IsBusy = false;
                return;
            }

            // The true flag with the stored range and vehicles hands the pending reservation to
            // the receipt page.
            var viewModel = InstantParkReceiptViewModel.ResolveInstance(true, default, startEndTime, SelectedVehicles);
            var page = PageResolver.ResolvePage(viewModel);
            await NavPage.PushPageAsync(page);

            IsBusy = false;
        }

        private async Task PickVehiclesAsync()
        {
            // The popup gets the current selection and returns its result through
            // OnVehiclesSelected.
            var viewModel = new VehiclePickingPopupViewModel(_instantParkService, OnVehiclesSelected, SelectedVehicles);
            await PopupNavigation.Instance.PushAsync(new VehiclePickingPopup(viewModel));
        }
    }

    /// <summary>
    /// Holds the range that is passed both to the calendar popup and to the receipt view model.
    /// </summary>
    public class StartEndDatetime
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
