using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Zensano.Data;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;

namespace Zensano.Tenant
{
    ///<summary>
    ///The main ViewModel class for Rent Module.
    /// </summary>
    /// <seealso cref="Zensano.Tenant.BaseViewModel" />
    public partial class RentViewModel : BaseViewModel
    {
        /// <summary>
        /// The Rent Service interface.
        /// </summary>
        readonly IRentService RentService;
        /// <summary>
        /// Amount Due in the Bottom RentTransactionList
        /// </summary>
        private int _amountDueFontSize;
        private bool _isThisMonthSelected;
        private bool _isGeneralSelected;
        private readonly ILookupPropertyService _lookupPropertyService;
        private readonly IUserService _userService;
        private bool _floatingPayButtonEnabled;
        private bool _isButtonTextVisible;
        private bool _hasTransactions;
        private bool _hasNoTransactions;
        private float _popupAmountOpacity;
        private float _popupOpacity;
        private bool _popupPayButtonEnabled;
        private int _thisMonthBalanceFontSize;
        private decimal amountDue;
        private string amountDueFormatted;
        private string amountToPay;
        private bool canFadeOut;
        private bool isLoading;
        private bool isRentFiltered;
        private bool isRentLoading;
        private string lastStatementBalance;
        private bool payFullAmount;
        private BindableRentTransactionGroup selectedRent;
        private string thisMonthBalance;
        private BindableRentTransactionGroup thisMonthRentTransactions;
        private string _currentDue;
        private string _pastDue;
        private string _lastPaymentMade;
        private string _disclaimer;
        private bool _isDisclaimerVisible;
        private PropertyDto _userProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="RentViewModel" /> class.
        /// </summary>
        /// <param name="rentService">The rent service.</param>
        /// <param name="lookupPropertyService">The lookupPropertyService service.</param>
        /// <param name="userService">The userService service.</param>
        public RentViewModel(IRentService rentService, ILookupPropertyService lookupPropertyService, IUserService userService)
        {
            RentService = rentService;

            _popupPayButtonEnabled = true;
            FloatingPayButtonEnabled = true;
            PopupOpacity = 0;
            // An opacity of .3 pairs with PayFullAmount being true, which dims the amount field.
            // The toggle and PopupFadeOut keep the same pairing.
            PopupAmountOpacity = .3F;

            _lookupPropertyService = lookupPropertyService;
            _userService = userService;
            // This property is read once here, but CurrentDue, PastDue and SetInitialData each
            // fetch the current property again.
            _userProperty = _lookupPropertyService.GetCurrentProperty();

            Rents = new ObservableCollectionFast<BindableRentTransactionGroup>();
            GetRentCommand = new AsyncCommand(GetRentAsync);
            RentTappedCommand = new AsyncCommand<BindableRentTransactionGroup>(async rent => await ViewUtil.GuardAsyncCommandMethod<BindableRentTransactionGroup>(RentTapped, rent));
            ThisMonthTappedCommand = new AsyncCommand(ViewUtil.GuardAsyncCommandMethod(ThisMonthTapped));
            PayRentCommand = new AsyncCommand(PayRent);
            OpenPaymentPopupPageCommand = new AsyncCommand(OpenPaymentPopupPage);
            ClosePaymentPopup = new AsyncCommand(PopupFadeOut);
            SelectGeneralPaymentsCommand = new AsyncCommand(SelectGeneralPaymentsAsync);
            SelectThisMonthPaymentsCommand = new AsyncCommand(SelectThisMonthPaymentsAsync);
            // Flipping PayFullAmount also rewrites AmountToPay through its setter. The amount
            // field is dimmed to .3 when paying in full and shown at full opacity for a custom
            // amount.
            TogglePayFullAmountCommand = new Command(() =>
            {
                PayFullAmount = !PayFullAmount;
                PopupAmountOpacity = PayFullAmount ? .3F : 1;
            });
            // Listening to its own changes is what makes a change to IsRentFiltered trigger a
            // reload.
            PropertyChanged += RentViewModel_PropertyChanged;
        }

        /// <summary>
        /// Sets and Gets the the total amount due for the tenant.
        /// </summary>
        /// <value>
        /// The amount due.
        /// </value>
        public decimal AmountDue
        {
            get => amountDue;
            set => SetProperty(ref amountDue, value);
        }

        /// <summary>
        /// Sets and Gets the font size of the Amount Due in the Bottom RentTransactionList
        /// </summary>
        /// <value>
        /// The size of the amount due font.
        /// </value>
        public int AmountDueFontSize
        {
            get => _amountDueFontSize;
            set => SetProperty(ref _amountDueFontSize, value);
        }

        public bool IsThisMonthSelected
        {
            get => _isThisMonthSelected;
            set => SetProperty(ref _isThisMonthSelected, value);
        }

        public bool IsGeneralSelected
        {
            get => _isGeneralSelected;
            set => SetProperty(ref _isGeneralSelected, value);

        }
        /// <summary>
        /// Gets or sets the amount due formatted.
        /// </summary>
        /// <value>
        /// The amount due formatted.
        /// </value>
        public string AmountDueFormatted
        {
            get => amountDueFormatted;
            set => SetProperty(ref amountDueFormatted, value);
        }

        [LocalizedString]
        /// <summary>
        /// Sets and Gets the current due.
        /// </summary>
        /// <value>
        /// The current due.
        /// </value>
        public string CurrentDue
        {
            get
            {
                // The getter never reads _currentDue. The text always comes from the current
                // property's label, or the localized default when that label is empty.
                // SetInitialData raises the change so the text refreshes.
                var property = _lookupPropertyService.GetCurrentProperty();

                if (!string.IsNullOrEmpty(property.RentCurrentDueLabel))
                    return property.RentCurrentDueLabel;
                else
                    return LocalizedString(nameof(CurrentDue));
            }
            set => SetProperty(ref _currentDue, value);
        }

        public bool IsDisclaimerVisible
        {
            get => _isDisclaimerVisible;
            set => SetProperty(ref _isDisclaimerVisible, value);
        }
        [LocalizedString]
        /// <summary>
        /// Sets and Gets the past due.
        /// </summary>
        /// <value>
        /// The past due.
        /// </value>
        public string PastDue
        {
            get
            {
                // Same rule as CurrentDue: the property's label wins, and _pastDue is never read.
                var property = _lookupPropertyService.GetCurrentProperty();

                if (!string.IsNullOrEmpty(property.RentPastDueLabel))
                    return property.RentPastDueLabel;

                return LocalizedString(nameof(PastDue));
            }
            set => SetProperty(ref _pastDue, value);
        }

        /// <summary>
        /// Sets and Gets the Disclaimer Text.
        /// </summary>
        /// <value>
        /// The Disclaimer.
        /// </value>
        public string Disclaimer
        {
            get => _disclaimer;
            set => SetProperty(ref _disclaimer, value);
        }

        /// <summary>
        /// Sets and Gets the last payment made.
        /// </summary>
        /// <value>
        /// The last payment made.
        /// </value>
        public string LastPaymentMade
        {
            get => _lastPaymentMade;
            set => SetProperty(ref _lastPaymentMade, value);
        }

        /// <summary>
        /// Sets and Gets the amount to pay.
        /// </summary>
        /// <value>
        /// The amount to pay.
        /// </value>
        public string AmountToPay
        {
            get => amountToPay;
            set
            {
                SetProperty(ref amountToPay, value);
                // DisablePayButton is derived from AmountToPay, so it has to be raised by hand on
                // every change.
                RaisePropertyChanged(nameof(DisablePayButton));
            }
        }

        /// <summary>
        /// The close Payment Popup Command/AsyncCommand
        /// </summary>
        public ICommand ClosePaymentPopup { get; }

        ///<summary>
        ///Returns the DisablePayButton.
        ///</summary>
        public bool DisablePayButton => string.IsNullOrEmpty(AmountToPay) || AmountToPay == "0.00";

        public Command<bool> FilterRentsCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [floating pay button enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [floating pay button enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool FloatingPayButtonEnabled
        {
            get => _floatingPayButtonEnabled;
            set => SetProperty(ref _floatingPayButtonEnabled, value);
        }
        ///<summary>
        ///The GetRent Command.
        ///</summary>
        public ICommand GetRentCommand { get; }

        /// <summary>
        /// Gets a value indicating whether [there is any amount due].
        /// </summary>
        /// <value>
        /// <c>true</c> if [there is any amount due]; otherwise, <c>false</c>.
        /// </value>
        public bool HasAmountDue => AmountDue > 0;

        /// <summary>
        /// Gets or sets a value indicating whether this instance has transactions.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has transactions; otherwise, <c>false</c>.
        /// </value>
        public bool HasTransactions
        {
            get => _hasTransactions;
            set => SetProperty(ref _hasTransactions, value);
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance has no transactions.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has no transactions; otherwise, <c>false</c>.
        /// </value>
        public bool HasNoTransactions
        {
            get => _hasNoTransactions;
            set => SetProperty(ref _hasNoTransactions, value);
        }
        /// <summary>
        /// Sets and gets the property which determines its the visibility of the Pay Button Text and the Floating Button ActivityIndicator
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is button text visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsButtonTextVisible
        {
            get => _isButtonTextVisible;
            set => SetProperty(ref _isButtonTextVisible, value);
        }

        /// <summary>
        /// Sets and gets whether the View is Loading.
        /// </summary>
        /// <value><c>true</c> if this instance is loading; otherwise, <c>false</c>.</value>
        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public bool IsRentFiltered
        {
            get => isRentFiltered;
            set => SetProperty(ref isRentFiltered, value);
        }
        /// <summary>
        /// Sets and gets if the Rent Transaction List is loading.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is rent loading; otherwise, <c>false</c>.
        /// </value>
        public bool IsRentLoading
        {
            get => isRentLoading;
            set => SetProperty(ref isRentLoading, value);
        }

        /// <summary>
        /// Sets and Gets the last statement balance.
        /// </summary>
        /// <value>
        /// The last statement balance.
        /// </value>
        public string LastStatementBalance
        {
            get => lastStatementBalance;
            set => SetProperty(ref lastStatementBalance, value);
        }

        /// <summary>
        /// Gets or sets the open payment popup page command/asynccommand.
        /// </summary>
        /// <value>
        /// The open payment popup page command.
        /// </value>
        public ICommand OpenPaymentPopupPageCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [pay full amount].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [pay full amount]; otherwise, <c>false</c>.
        /// </value>
        public bool PayFullAmount
        {
            get => payFullAmount;
            set
            {
                SetProperty(ref payFullAmount, value);

                // This uses the current culture with no grouping. For example, 1234.5 becomes
                // "1234.50" in en-US. PayRent parses with the same culture.
                if (value)
                    AmountToPay = AmountDue.ToString("0.00");
                else
                    AmountToPay = string.Empty;
            }
        }
        /// <summary>
        /// The Pay Rent Command/AsyncCommand.
        /// </summary>
        public ICommand PayRentCommand { get; }

        /// <summary>
        /// Gets or sets the popup amount opacity.
        /// </summary>
        /// <value>
        /// The popup amount opacity.
        /// </value>
        public float PopupAmountOpacity
        {
            get => _popupAmountOpacity;
            set => SetProperty(ref _popupAmountOpacity, value);
        }

        /// <summary>
        /// Gets or sets the popup opacity.
        /// </summary>
        /// <value>
        /// The popup opacity.
        /// </value>
        public float PopupOpacity
        {
            get => _popupOpacity;
            set => SetProperty(ref _popupOpacity, value);
        }

        /// <summary>
        /// Gets and Sets information regarding Rent Balance.
        /// </summary>
        /// <value>
        /// The rent.
        /// </value>
        public RentInfo RentInfo { get; set; }

        /// <summary>
        /// Gets and Sets a list of Bindable Rents.
        /// </summary>
        /// <value>
        /// The rents.
        /// </value>
        public ObservableCollectionFast<BindableRentTransactionGroup> Rents { get; set; }

        /// <summary>
        /// The Rent Tapped Command/AsyncCommand.
        /// </summary>
        public IAsyncCommand<BindableRentTransactionGroup> RentTappedCommand { get; }

        /// <summary>
        /// Sets and Gets the selected rent.
        /// </summary>
        /// <value>
        /// The selected rent.
        /// </value>
        public BindableRentTransactionGroup SelectedRent
        {
            get => selectedRent;
            set => SetProperty(ref selectedRent, value);
        }

        /// <summary>
        /// Sets and Gets the current balance.
        /// </summary>
        /// <value>
        /// The current balance.
        /// </value>
        public string ThisMonthBalance
        {
            get => thisMonthBalance;
            set => SetProperty(ref thisMonthBalance, value);
        }
        /// <summary>
        /// Sets and Gets the fontsize of the current Balance in the Bottom RentTransactionList.
        /// </summary>
        /// <value>
        /// The size of the amount due font.
        /// </value>
        public int ThisMonthBalanceFontSize
        {
            get => _thisMonthBalanceFontSize;
            set => SetProperty(ref _thisMonthBalanceFontSize, value);
        }

        /// <summary>
        /// Sets and Gets the this month's Rent Transactions.
        /// </summary>
        /// <value>
        /// The this month rent.
        /// </value>
        public BindableRentTransactionGroup ThisMonthRentTransactions
        {
            get => thisMonthRentTransactions;
            set => SetProperty(ref thisMonthRentTransactions, value);
        }

        /// <summary>
        /// This Month Tapped Command/AsyncCommand.
        /// </summary>
        /// <value>
        /// The this month tapped command.
        /// </value>
        public ICommand ThisMonthTappedCommand { get; }

        /// <summary>
        /// The Toggle Pay Full Amount Command
        /// </summary>
        /// <value>
        /// The toggle pay full amount command.
        /// </value>
        public ICommand TogglePayFullAmountCommand { get; }

        public ICommand SelectGeneralPaymentsCommand { get; }
        public ICommand SelectThisMonthPaymentsCommand { get; }

        /// <summary>
        /// Count of all decimal digits in the specific number.
        /// </summary>
        /// <param name="n">The number.</param>
        /// <returns></returns>
        private int DecimalDigits(decimal n)
        {
            // Decimal keeps its scale, so trailing zeros count. For example, 1.50m gives "1.50",
            // which is 2 digits, and 12m gives 0.
            var s = n.ToString(CultureInfo.InvariantCulture);

            var t = s.SkipWhile(c => c != '.').Skip(1);

            return t.Count();
        }

        /// <summary>
        /// Loads all Rent Data.
        /// </summary>
        void ExecuteLoadData()
        {
            // If IsRentFiltered was true, resetting it starts a load through the PropertyChanged
            // handler, in addition to the one started below.
            IsRentFiltered = false;
            IsButtonTextVisible = true;
            GetRentCommand.Execute(null);
        }

        /// <summary>
        /// Executes Filter Load.
        /// </summary>
        void ExecuteLoadFilteredData()
        {
            GetRentCommand.Execute(null);
        }

        /// <summary>
        /// Font sizes based on length of amount due and this month's balance
        /// </summary>
        private void UpdateAmountFontSizes()
        {
            try
            {
                // These checks must stay in ascending order because each later one overwrites the
                // earlier one. Amount lengths 9–10 give 30, 11–13 give 25 and 14 or more give 20.
                // A balance longer than 9 characters gives 17.
                var thisMonthFontSize = 20;
                if (ThisMonthBalance?.Length > 9)
                    thisMonthFontSize = 17;

                var amountDueFontSize = 36;
                if (AmountDueFormatted?.Length > 8)
                    amountDueFontSize = 30;

                if (AmountDueFormatted?.Length > 10)
                    amountDueFontSize = 25;

                if (AmountDueFormatted?.Length > 13)
                    amountDueFontSize = 20;

                AmountDueFontSize = amountDueFontSize;
                ThisMonthBalanceFontSize = thisMonthFontSize;
            }
            catch (Exception)
            {
                return;
            }
        }

        private async Task SelectGeneralPaymentsAsync()
        {
            // The service is asked for 12 when filtered and 3 otherwise.
            var rentModel = await RentService.FindRentTransactionListAsync(IsRentFiltered ? 12 : 3);
            Rents.Clear();

            // With no groups, Rents stays as the collection that was just cleared. Otherwise it is
            // replaced by a new instance. Rents has a plain setter, so only the explicit raise
            // below tells bindings about the swap.
            if (rentModel.GroupedRentTransactions?.Any() == true)
                Rents = new ObservableCollectionFast<BindableRentTransactionGroup>(rentModel
                    .GroupedRentTransactions.Select(p => new BindableRentTransactionGroup(p)).ToList());

            IsGeneralSelected = true;
            IsThisMonthSelected = false;

            HasTransactions = Rents?.Any() == true;
            HasNoTransactions = !HasTransactions && IsGeneralSelected;

            RaisePropertyChanged(nameof(IsGeneralSelected));
            RaisePropertyChanged(nameof(HasTransactions));
            RaisePropertyChanged(nameof(HasNoTransactions));
            RaisePropertyChanged(nameof(IsThisMonthSelected));
            RaisePropertyChanged(nameof(Rents));
        }

        private async Task SelectThisMonthPaymentsAsync()
        {
            // This view always requests 12, whatever the filter state.
            var rentModel = await RentService.FindRentTransactionListAsync(12);

            // A null ThisMonth keeps whatever group was loaded before. HasNoTransactions is true
            // only if no group has ever been loaded.
            if (rentModel.ThisMonth != null)
                ThisMonthRentTransactions = new BindableRentTransactionGroup(rentModel.ThisMonth);

            IsGeneralSelected = false;
            IsThisMonthSelected = true;

            HasTransactions = false;
            HasNoTransactions = ThisMonthRentTransactions == null && IsThisMonthSelected;

            // These raises are posted to the main thread, so bindings update there.
            Device.BeginInvokeOnMainThread(() =>
            {
                RaisePropertyChanged(nameof(HasTransactions));
                RaisePropertyChanged(nameof(HasNoTransactions));
                RaisePropertyChanged(nameof(IsThisMonthSelected));
                RaisePropertyChanged(nameof(IsGeneralSelected));
                RaisePropertyChanged(nameof(ThisMonthRentTransactions));
            });
        }

        /// <summary>
        /// Gets the rent asynchronously.
        /// </summary>
        /// <returns></returns>
        private async Task GetRentAsync()
        {
            // The order matters. SetInitialData fetches RentInfo, which PayRent needs, before the
            // list and balance are loaded. Any failure is swallowed, and the finally block always
            // clears both loading flags.
            try
            {
                IsLoading = true;
                IsRentLoading = true;

                await SetInitialData();

                await SelectGeneralPaymentsAsync();

                RaisePropertyChanged(nameof(Rents));

                var balance = await RentService.GetTenantBalanceAsync();

                // ThisMonthBalance shows the balance's PastDue value, while AmountDue holds
                // CurrentDue.
                ThisMonthBalance = balance.PastDue.FormatUSCurrency(false);

                AmountDue = balance.CurrentDue;
                AmountDueFormatted = AmountDue.FormatUSCurrency(false);
                // Font sizes are recomputed only after both formatted strings are set. The call
                // inside SetInitialData still sees the previous values.
                UpdateAmountFontSizes();
            }
            catch (Exception)
            {
            }
            finally
            {
                IsRentLoading = false;
                IsLoading = false;
            }
        }

        private bool IsDeletion(string newValue, string oldValue)
        {
            // This is true when a previous value existed and the new text is shorter. For example,
            // "12.34" to "12.3" counts as a deletion, and "" to "1" does not.
            return !string.IsNullOrEmpty(oldValue) && (oldValue.Length > newValue.Length);
        }

        /// <summary>
        /// Opens the payment popup page.
        /// </summary>
        /// <returns></returns>
        private async Task OpenPaymentPopupPage()
        {
            // canFadeOut is true while the popup is shown (PopupFadeIn sets it), so repeated taps
            // are ignored.
            if (canFadeOut) return;

            FloatingPayButtonEnabled = false;

            // HasAmountDue is derived, so it is raised before use. Paying in full is preselected
            // only when something is due, and that also fills AmountToPay.
            RaisePropertyChanged(nameof(HasAmountDue));
            PayFullAmount = HasAmountDue;

            // With nothing due, the amount field is shown at full opacity for manual entry.
            if (AmountDue <= 0)
                PopupAmountOpacity = 1;

            await NavPage.PushModalAsync(new PaymentPopup(this), false);
        }

        /// <summary>
        /// Pays the rent: takes the amount to pay and opens the rent payment page.
        /// </summary>
        /// <returns></returns>
        private async Task PayRent()
        {
            // Without RentInfo (for example, when loading failed) the popup just closes.
            if (RentInfo == null)
            {
                await PopupFadeOut();
                return;
            }

            // If parsing fails, RentInfo.AmountToPay keeps its earlier value and the payment page
            // still opens.
            if (decimal.TryParse(AmountToPay, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal amountToPay))
                RentInfo.AmountToPay = amountToPay;

            // The popup must be closed before the payment page is pushed, because PopupFadeOut
            // pops the top modal.
            await PopupFadeOut();

            // RentInfo is passed as a DI parameter, matching RentPaymentViewModel's RentInfo
            // constructor argument.
            var viewModel = DIContainer.Instance.Resolve<RentPaymentViewModel>(RentInfo.ToDIParameter());
            var page = PageResolver.ResolvePage(viewModel);

            await NavPage.PushPageAsync(page, true);
        }

        private void RentViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IsRentFiltered):
                    ExecuteLoadFilteredData();
                    break;
            }
        }

        private async Task SetInitialData()
        {
            DateTime? date = (await _userService.GetUserInfoAsync()).TenantLastPaymentDate;
            var property = _lookupPropertyService.GetCurrentProperty();
            RaisePropertyChanged(nameof(CurrentDue));
            RaisePropertyChanged(nameof(PastDue));

            if (!string.IsNullOrEmpty(property.RentDisclaimer))
            {
                Disclaimer = property.RentDisclaimer;
                IsDisclaimerVisible = true;
            }
            else
            {
                IsDisclaimerVisible = false;
            }

            // A missing last payment date is shown as "N/A".
            LastPaymentMade = (date.HasValue ? date.Value.ToShortDateString() : "N/A");

            RentInfo = await RentService.GetRentInfoAsync();

            RaisePropertyChanged(nameof(IsDisclaimerVisible));
            UpdateAmountFontSizes();
        }

        /// <summary>
        /// This formats keypad input so digits shift in from the right, as cents. Typing 5 into an
        /// empty field gives 0.05 → "0.05". Typing 1 next makes "0.051", which has 3 digits and is
        /// no deletion, so it becomes 0.51 → "0.51". Deleting back to "0.5" gives 1 digit and a
        /// deletion, so it becomes 0.05. A zero result returns empty, which disables the pay
        /// button. The sign is dropped, and "N" adds group separators.
        /// </summary>
        public string FormatAmountToString(string amount)
        {
            if (decimal.TryParse(amount, out decimal res))
            {
                if(string.IsNullOrEmpty(AmountToPay) && DecimalDigits(res) < 2)
                {
                    res /= 100;
                }
                else if (DecimalDigits(res) > 2 && !IsDeletion(amount, AmountToPay))
                    res *= 10;
                else if (DecimalDigits(res) < 2 && IsDeletion(amount, AmountToPay))
                    res /= 10;

                if (res == 0)
                    return string.Empty;

                return Math.Abs(res).ToString("N");
            }

            return string.Empty;
        }

        public override void OnAppearing()
        {
            // The status bar message is sent before the base OnAppearing runs.
            MessagingCenter.Send(false.ToString(), "SetStatusBarToLight");
            base.OnAppearing();
            ExecuteLoadData();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            // If IsRentFiltered was true, resetting it starts a reload through the PropertyChanged
            // handler.
            IsRentFiltered = false;
        }

        /// <summary>
        /// Pops the fade in.
        /// </summary>
        /// <returns></returns>
        public async Task PopupFadeIn()
        {
            // canFadeOut is set first so that PopupFadeOut is allowed and OpenPaymentPopupPage
            // ignores repeat taps.
            canFadeOut = true;
            this.PopupOpacity = 0;

            // The fade runs in ten steps of about 10 ms each. The final assignment pins the value
            // to exactly 1, since 0.1F sums may not land on it.
            for (int i = 0; i < 10; i++)
            {
                await Task.Delay(10);
                PopupOpacity = 0.1F * (i + 1);
            }
            PopupOpacity = 1;
        }

        /// <summary>
        /// Pops the fade out.
        /// </summary>
        /// <returns></returns>
        public async Task PopupFadeOut()
        {
            // This guard allows only one fade-out per fade-in, so a second close request returns
            // without popping another modal.
            if (!canFadeOut)
                return;

            canFadeOut = false;
            PopupOpacity = 1;
            PopupAmountOpacity = .3F;

            for (int i = 0; i < 10; i++)
            {
                await Task.Delay(10);
                PopupOpacity = 1 - ((i + 1) * 0.1F);
            }

            PopupOpacity = 0;
            // Resetting to true also rewrites AmountToPay from AmountDue, ready for the next
            // opening.
            PayFullAmount = true;

            await NavPage.PopModalAsync(false);
        }

        /// <summary>
        /// Reloads the rents User Interface.
        /// </summary>
        public void ReloadUI()
        {
            // The reload is posted to the main thread and is not awaited by the caller.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await GetRentAsync();
            });
        }

        /// <summary>
        /// Rents the tapped Helper Method
        /// </summary>
        /// <param name="rent">The SelectedRent.</param>
        /// <returns></returns>
        public async Task RentTapped(BindableRentTransactionGroup rent)
        {
            SelectedRent = rent;
            var popup = new SelectedRentPopup(this);

            await NavPage.PushRgPluginsModalAsync(popup, true);
        }

        /// <summary>
        /// This Month Tapped Helper Method
        /// </summary>
        /// <returns></returns>
        public async Task ThisMonthTapped()
        {
            // With no this-month group loaded, no popup is shown.
            if (ThisMonthRentTransactions == null)
                return;

            var popup = new ThisMonthPopup(this);

            await NavPage.PushRgPluginsModalAsync(popup, true);
        }
    }
}
