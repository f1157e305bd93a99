/*
 * Builds a priced summary for an instant parking pass. The pass is either one already stored,
 * looked up by id, or a new one made from the chosen vehicles and dates. Each time the page
 * appears, LoadData gets the stored pass or reads the instant-park config to build a new pass. It
 * then hands off to ProcessPaymentAmount, which turns the day count, the per-day price and the
 * property tax rate into display strings. A stored pass shows its own recorded base, tax and
 * total. A new pass has these computed. Commands pop the page, or open the terms page, whose
 * callback sets ReadAndAgree.
 */
using Autofac;
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public partial class InstantParkReceiptViewModel : BaseInstantParkViewModel
    {
        private bool _sectorAvailable = false;
        private decimal _price;
        /// <summary>
        /// Written only on the new-pass path of ProcessPaymentAmount, where it holds the computed
        /// total including tax.
        /// </summary>
        private decimal totalAmount = 0;
        private string _address;
        private decimal _taxAmount;
        /// <summary>
        /// A fraction multiplied straight into the amounts, so 0.08 means eight percent. It is read
        /// once, in the constructor.
        /// </summary>
        private decimal _taxRate;
        /// <summary>
        /// Price type of the chosen tier, or Guid.Empty when the config could not be loaded.
        /// </summary>
        private Guid _priceTypeId;
        private string _salesTax;
        private string _totalAmount;
        private string _totalWithoutTaxAmount;
        private string _subtotal;
        private bool _isNewPaymentRequest = false;
        private bool _isPaymentRequest;
        private bool _readAndAgree;
        private string _paymentTaxAmount;
        private readonly ILookupPropertyService _lookupPropertyService;
        private readonly IInstantParkService _instantParkService;
        private readonly IPaymentService _paymentService;
        private readonly IUserContext _userContext;
        /// <summary>
        /// Null or empty means a new pass is being priced. A value means an existing pass is
        /// loaded. It drives both PageTitle and the branch in LoadData.
        /// </summary>
        private readonly Guid? _parkingPassId;
        /// <summary>
        /// These dates are only used when no pass id is given. In that case both must be set,
        /// because LoadData reads .Value on them.
        /// </summary>
        private readonly DateTime? _selectedStartDate;
        private readonly DateTime? _selectedEndDate;
        private readonly ObservableCollectionFast<BindableVehicle> _selectedVehicles;
        private string _creatingReservationDisclaimer;
        private bool _showReservationDisclaimer;
        private BindableParkingPass _parkingPass;
        private string _paymentPricingAmount;
        private string _paymentPricingType;

        public InstantParkReceiptViewModel(ILookupPropertyService lookupPropertyService,
            IInstantParkService instantParkService,
            IPaymentService paymentService,
            IUserContext userContext,
            Guid? parkingPassId,
            ObservableCollectionFast<BindableVehicle> selectedVehicles,
            StartEndDatetime startEndDatetime = null,
            bool isPaymentRequest = false)
        {
            _lookupPropertyService = lookupPropertyService;
            _instantParkService = instantParkService;
            _paymentService = paymentService;
            _userContext = userContext;
            _parkingPassId = parkingPassId;
            _selectedStartDate = startEndDatetime?.StartTime;
            _selectedEndDate = startEndDatetime?.EndTime;
            _selectedVehicles = selectedVehicles;
            // With no current property the tax rate falls back to zero, so every tax line shows
            // 0.00.
            _taxRate = _lookupPropertyService.GetCurrentProperty()?.PropertyTaxRate ?? decimal.Zero;
            IsPaymentRequest = isPaymentRequest;
            TermsOfUseCommand = new AsyncCommand(TermsOfUse);
            CancelCommand = new AsyncCommand(CancelAsync);
            ProceedCommand = new AsyncCommand(ProceedAsync);
        }

        public ObservableCollectionFast<BindableParkingPass> ParkingPasses { get; set; }

        public bool SectorAvailable
        {
            get => _sectorAvailable;
            set => SetProperty(ref _sectorAvailable, value);
        }

        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        public string PaymentTaxAmount
        {
            get => _paymentTaxAmount;
            set => SetProperty(ref _paymentTaxAmount, value);
        }

        public string TotalWithoutTaxAmount
        {
            get => _totalWithoutTaxAmount;
            set => SetProperty(ref _totalWithoutTaxAmount, value);
        }

        public string Subtotal
        {
            get => _subtotal;
            set => SetProperty(ref _subtotal, value);
        }

        public ICommand CancelCommand { get; }

        public bool IsPaymentRequest
        {
            get => _isPaymentRequest;
            set
            {
                SetProperty(ref _isPaymentRequest, value);
            }
        }

        public string CreatingReservationDisclaimer
        {
            get => _creatingReservationDisclaimer;
            set => SetProperty(ref _creatingReservationDisclaimer, value);
        }

        public bool ShowReservationDisclaimer
        {
            get => _showReservationDisclaimer;
            set => SetProperty(ref _showReservationDisclaimer, value);
        }

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        /// <summary>
        /// Without a pass id the page is an overview of a pass not yet bought. With an id it is a
        /// receipt.
        /// </summary>
        [LocalizedString]
        public override string PageTitle => _parkingPassId.IsNullOrEmpty() ? LocalizedString("ParkingPassOverview") : LocalizedString("ParkingPassReceipt");

        public ICommand ProceedCommand { get; }

        public bool ReadAndAgree
        {
            get => _readAndAgree;
            set => SetProperty(ref _readAndAgree, value);
        }

        public ICommand TermsOfUseCommand { get; }


        public bool IsNewPaymentRequest
        {
            get => _isNewPaymentRequest;
            set
            {
                SetProperty(ref _isNewPaymentRequest, value);
            }
        }

        public BindableParkingPass ParkingPass
        {
            get => _parkingPass;
            set => SetProperty(ref _parkingPass, value);
        }

        public string PaymentPricingAmount
        {
            get => _paymentPricingAmount;
            set => SetProperty(ref _paymentPricingAmount, value);
        }

        public string PaymentPricingType
        {
            get => _paymentPricingType;
            set => SetProperty(ref _paymentPricingType, value);
        }

        public string TotalAmount
        {
            get => _totalAmount;
            set => SetProperty(ref _totalAmount, value);
        }

        public string SalesTax
        {
            get => _salesTax;
            set => SetProperty(ref _salesTax, value);
        }

        /// <summary>
        /// Runs on every appearance, so returning to this page reloads the pass and recomputes
        /// every amount.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();
            await LoadData();
        }

        private async Task LoadData()
        {
            ShowReservationDisclaimer = false;
            ParkingIconFrameIsVisible = true;
            CreatingReservationDisclaimer = LocalizedString("InstantPark_Receipt_CreatingReservationMessage_Text");

            ParkingPass parkingPassData = null;
            // Stored-pass path. If the lookup leaves ParkingPass unset, the page closes itself
            // instead of showing empty amounts.
            if (!_parkingPassId.IsNullOrEmpty())
            {
                parkingPassData = await LoadParkingPassData();
                if (ParkingPass == null)
                {
                    await NavPage.PopPageAsync();
                    return;
                }
            }
            else
            {
                IsBusy = true;
                IsNewPaymentRequest = true;
                // The config is needed here only for its start hour. ProcessPaymentAmount fetches
                // it again for prices.
                var config = await _instantParkService.GetInstantParkConfigAsync();
                if (config == null)
                {
                    IsBusy = false;
                    await ToastProvider.ShowErrorToastAsync(LocalizedString("LoadingParkingPricesError"));
                    return;
                }
                var startHour = config.StartHour;
                // Throws InvalidOperationException if either selected date is null.
                var newPass = new BindableParkingPass(_selectedVehicles, _selectedStartDate.Value, _selectedEndDate.Value, startHour);
                ParkingPass = newPass;
                IsBusy = false;
            }

            Address = _lookupPropertyService.GetCurrentProperty().Address;

            // parkingPassData is null on the new-pass path, which makes ProcessPaymentAmount
            // compute prices instead of reading recorded ones.
            await ProcessPaymentAmount(parkingPassData);

        }

        /// <summary>
        /// The service returns a list. ParkingPass is built from the whole list, and ParkingPasses
        /// gets one entry per element. Returns the first element, or null when the list is null or
        /// empty, in which case nothing is set.
        /// </summary>
        public async Task<ParkingPass> LoadParkingPassData()
        {
            IsBusy = true;
            var parkingPass = await _instantParkService.GetParkingPassAsync(_parkingPassId.Value);
            var firstParkingPass = parkingPass?.FirstOrDefault();

            if (firstParkingPass != null)
            {
                ParkingPass = new BindableParkingPass(parkingPass);

                ParkingPasses = new ObservableCollectionFast<BindableParkingPass>();
                var passes = new List<BindableParkingPass>();
                parkingPass.ForEach(p => passes.Add(new BindableParkingPass(p)));
                ParkingPasses.AddRange(passes);
                // ParkingPasses is a plain auto-property, so bindings learn of the new collection
                // only through this manual notification.
                RaisePropertyChanged(nameof(ParkingPasses));

                RaisePropertyChanged(nameof(ParkingPass));
                SectorAvailable = true;
            }

            IsBusy = false;
            return firstParkingPass;
        }

        private async Task CancelAsync()
        {
            // Taps are ignored while a load is in progress.
            if (IsBusy)
                return;

            await NavPage.PopPageAsync();
        }

        /// <summary>
        /// A non-null argument means a paid receipt. Its recorded base amount becomes a flat
        /// per-day price. Example: base "70.00" over 7 days gives 10.00 a day.
        /// </summary>
        private async Task ProcessPaymentAmount(ParkingPass parkingPass)
        {
            var numberOfDays = ParkingPass.Days;
            var isPaidReceipt = parkingPass != null;
            InstantParkPrice paidReceiptPrice = null;
            if (isPaidReceipt && decimal.TryParse(parkingPass.BaseAmount, out var paidReceiptBaseAmount))
            {
                paidReceiptPrice = new InstantParkPrice
                {
                    Name = null,
                    Price = paidReceiptBaseAmount / numberOfDays
                };
            }

            // For a paid receipt the same per-day price fills all three tiers. The tier chosen
            // below then only changes the pricing label and the default name, not the amounts.
            var config = isPaidReceipt ? new InstantParkConfig { DailyPerDay = paidReceiptPrice, BiweeklyPerDay = paidReceiptPrice, WeeklyPerDay = paidReceiptPrice } : await _instantParkService.GetInstantParkConfigAsync();
            var pricingType = string.Empty;

            if (config == null)
            {
                await ToastProvider.ShowErrorToastAsync(LocalizedString("LoadingParkingPricesError"));
                SalesTax = string.Empty;
                TotalAmount = string.Empty;
                _priceTypeId = Guid.Empty;
                return;
            }

            InstantParkPrice price;
            // Tiers by day count: 1 to 6 days is daily, 7 to 13 is weekly, 14 or more is biweekly.
            // Example: 10 days selects WeeklyPerDay.
            if (numberOfDays < 7)
            {
                pricingType = LocalizedString("Daily");
                price = config.DailyPerDay;
                // The default name is written onto the price object taken from the config, not
                // onto a copy.
                if (string.IsNullOrEmpty(price.Name)) price.Name = "Day";
            }
            else if (numberOfDays < 14)
            {
                pricingType = LocalizedString("Weekly");
                price = config.WeeklyPerDay;
                if (string.IsNullOrEmpty(price.Name)) price.Name = "Week";
            }
            else
            {
                pricingType = LocalizedString("Biweekly");
                price = config.BiweeklyPerDay;
                if (string.IsNullOrEmpty(price.Name)) price.Name = "Biweekly";
            }

            PaymentPricingType = $"{LocalizedString("Pricing")}: {pricingType}";

            // Example: 10 days at 12.50 with rate 0.08 gives a tax of 10.00 and _price of 135.00.
            // That is the base of 125.00 plus tax.
            _taxAmount = numberOfDays * price.Price * _taxRate;
            _price = numberOfDays * price.Price + _taxAmount;

            _priceTypeId = price.TenantInstantParkPriceTypeId;

            // Amounts come from the stored pass strings. decimal.Parse throws if any of them is
            // not numeric.
            if (isPaidReceipt)
            {
                var total = decimal.Parse(parkingPass.TotalAmount);
                var tax = decimal.Parse(parkingPass.TaxAmount);
                var baseAmount = decimal.Parse(parkingPass.BaseAmount);
                // The per-day figure is derived from the base amount, not from the tier price, and
                // is formatted to two decimals.
                PaymentPricingAmount = "$" + $"{(baseAmount / numberOfDays):0.00}" + " / " + LocalizedString("Day");
                PaymentTaxAmount = $"{LocalizedString("Tax")}: ${tax:0.00}";
                Subtotal = $"${baseAmount:0.00}";
                TotalAmount = $"{total:0.00}";
                TotalWithoutTaxAmount = $"{LocalizedString("Subtotal")}: ${baseAmount:0.00}";
                TotalAmount = $"{LocalizedString("Total")}: ${total:0.00}";
            }
            else
            {
                // The tier price is printed with its own decimal scale, with no fixed two-decimal
                // format.
                PaymentPricingAmount = $"${price.Price} / {LocalizedString("Day")}";
                PaymentTaxAmount = $"{LocalizedString("Tax")}: ${_taxAmount:0.00}";
                // Subtotal includes tax, while TotalWithoutTaxAmount subtracts it back out. In the
                // example above these read 135.00 and "Subtotal: $125.00", and the total line
                // reads "Total: $135.00".
                Subtotal = $"${_price}";
                TotalWithoutTaxAmount = $"{LocalizedString("Subtotal")}: ${(_price - _taxAmount):0.00}";
                totalAmount = _price;
                TotalAmount = $"{LocalizedString("Total")}: ${totalAmount:0.00}";
            }

        }

        private async Task ParkingPaymentDetailsAsync()
        {
            // The details view model comes from the Autofac container, so its dependencies are
            // supplied there rather than passed from this page.
            var viewModel = DIContainer.Instance.Resolve<ParkingPaymentDetailsViewModel>();
            var page = PageResolver.ResolvePage(viewModel);
            await NavPage.PushPageAsync(page);
        }

        /// <summary>
        /// Agreement is cleared before the terms page opens, so ReadAndAgree is true only after the
        /// user accepts again through the callback.
        /// </summary>
        private async Task TermsOfUse()
        {
            ReadAndAgree = false;
            var viewModel = new InstantParkTermsOfUseViewModel(AcceptTermsAsync);
            var page = this.PageResolver.ResolvePage(viewModel);
            await NavPage.PushPageAsync(page);
        }

        /// <summary>
        /// Passed to the terms view model as its accept callback. It has no awaits, so it completes
        /// synchronously.
        /// </summary>
        private async Task AcceptTermsAsync()
        {
            ReadAndAgree = true;
        }
    }
}
