/*
 * Drives the maintenance ticket list screen. The base list view model loads the tickets and calls
 * the fetch hooks here: before a fetch the greeting name is set, after any fetch the button text
 * is shown, and after a successful fetch ScrollToNewRequest is raised. Once OnAppearing has
 * subscribed to PropertyChanged, each change to UserFilterInput rebuilds BindableTicketGroups from
 * the three ticket lists held by the base. The new-request command first shows an emergency popup.
 * That popup's response either dials the current property's phone or opens the category list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Zensano.Data;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Domain;
using Zensano.Data.Security;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class MaintenancePageViewModel : BaseMaintenanceListViewModel
    {
        #region - Private Members -
        /// <summary>
        /// Kept alongside the base copy so the popup and the dialer can read the current property's
        /// phone.
        /// </summary>
        private readonly ILookupPropertyService _lookupPropertyService;
        private readonly IUserContext _userContext;
        private bool _isButtonTextVisible;
        /// <summary>
        /// Holds the user's first name with a leading space, or an empty string. It is refreshed
        /// before every fetch.
        /// </summary>
        private string _logedUser;
        private bool _showSearch;
        private string _userFilterInput;

        public static bool IsMaintenancePageStarted;
        #endregion

        #region - Public Properties - 
        
        public MaintenancePageViewModel(ILookupService lookupService, ITicketService ticketService, IPageResolver pageResolver,
            ILookupPropertyService lookupPropertyService, IUserContext userContext) : base(lookupService, lookupPropertyService, ticketService)
        {
            PageResolver = pageResolver;
            _userContext = userContext;
            _lookupPropertyService = lookupPropertyService;
            // A new request does not navigate straight away. Navigation only happens after Proceed
            // is chosen in the warning popup.
            NewMaintenanceRequestCommand = new AsyncCommand(OpenNewRequestWarningPopupAsync);
            ToggleSearchCommand = new Command(ToggleSearch);
        }

        /// <summary>
        /// Raised only after a fetch succeeds, so a subscribed view can scroll once the list is
        /// filled.
        /// </summary>
        public event Action ScrollToNewRequest;

        private IPageResolver PageResolver { get; }

        public bool IsButtonTextVisible
        {
            get => _isButtonTextVisible;
            set => SetProperty(ref _isButtonTextVisible, value);
        }

        public string LogedUser
        {
            get => _logedUser;
            set => SetProperty(ref _logedUser, value);
        }

        public ICommand NewMaintenanceRequestCommand { get; }

        public bool ShowSearch
        {
            get => _showSearch;
            set => SetProperty(ref _showSearch, value);
        }

        public ICommand ToggleSearchCommand { get; }

        public string UserFilterInput
        {
            get => _userFilterInput;
            set => SetProperty(ref _userFilterInput, value);
        }
        #endregion

        #region - Private Methods -
        /// <summary>
        /// Matching is a case-insensitive substring test on Subject, since both sides are
        /// lowercased. For example, the filter "LEAK" keeps a ticket with the subject "Kitchen
        /// leak". An empty filter shows all three lists unfiltered. In both branches a group's
        /// header name is made visible only when that group has at least one ticket.
        /// </summary>
        private void ApplyUserFilter()
        {
            if (string.IsNullOrEmpty(UserFilterInput))
            {
                var tempGroup = new BindableTicketGroups(_ticketsWithAppointment, _ticketsWithoutAppointment, _closedTickets);
                if (_ticketsWithAppointment.Count > 0) { tempGroup.ScheduledTickets.NameIsVisible = true; }
                if (_ticketsWithoutAppointment.Count > 0) { tempGroup.OpenTickets.NameIsVisible = true; }
                if (_closedTickets.Count > 0) { tempGroup.ClosedTickets.NameIsVisible = true; }

                BindableTicketGroups = tempGroup;
            }
            else
            {
                var closedTickes = _closedTickets.Where(ticket => ticket.Subject.ToLower().Contains(UserFilterInput.ToLower())).ToList();
                var ticketsWithoutAppointment = _ticketsWithoutAppointment.Where(ticket => ticket.Subject.ToLower().Contains(UserFilterInput.ToLower())).ToList();
                var ticketsWithAppointment = _ticketsWithAppointment.Where(ticket => ticket.Subject.ToLower().Contains(UserFilterInput.ToLower())).ToList();

                var tempGroup = new BindableTicketGroups(ticketsWithAppointment, ticketsWithoutAppointment, closedTickes);
                if (ticketsWithAppointment.Count > 0) { tempGroup.ScheduledTickets.NameIsVisible = true; }
                if (ticketsWithoutAppointment.Count > 0) { tempGroup.OpenTickets.NameIsVisible = true; }
                if (closedTickes.Count > 0) { tempGroup.ClosedTickets.NameIsVisible = true; }

                BindableTicketGroups = tempGroup;
            }

            // Raised explicitly so views bound to BindableTicketGroups re-read the rebuilt groups.
            RaisePropertyChanged(nameof(BindableTicketGroups));
        }

        /// <summary>
        /// Reacts only to UserFilterInput changes, so each edit of the search text re-runs the
        /// filter.
        /// </summary>
        private void MaintenancePageViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UserFilterInput))
            {
                ApplyUserFilter();
            }
        }

        /// <summary>
        /// The container builds the category view model, the page resolver maps it to its page, and
        /// the page is pushed with animation.
        /// </summary>
        private async Task NewMaintenanceRequestAsync()
        {
            var viewModel = DIContainer.Instance.Resolve<MaintenanceCategoryListViewModel>();
            var page = PageResolver.ResolvePage<MaintenanceCategoryListViewModel>(viewModel);

            await NavPage.PushPageAsync(page, true);
        }

        private async Task OpenNewRequestWarningPopupAsync()
        {
            // The null-conditional chain yields null when there is no current property or it has
            // no phone.
            var phone = _lookupPropertyService.GetCurrentProperty()?.Phone?.FormatPhoneNumber();

            // Call is enabled only when a phone exists. Without one the message ends with ".";
            // otherwise the localized "At" text is appended, and the phone follows it as bold
            // text. The ?? "" guards against a null lookup result.
            var viewModel = new CTConfirmationPopupViewModel(PopupOnCloseResponse)
            {
                BackdropDisabled = false,
                ButtonWidth = 90,
                IsApprovalButtonEnabled = !string.IsNullOrEmpty(phone),
                ApprovalButtonImage = Images.IcCall23,
                ApprovalButtonText = LocalizedString("Call"),
                IsDenyingButtonEnabled = true,
                DenyingButtonText = LocalizedString("Proceed"),
                Title = LocalizedString("Emergency"),
                Message = LocalizedString("EmergencyMessage") + (string.IsNullOrEmpty(phone) ? "." : (LocalizedString("At") ?? "")),
                AfterMessageBoldText = phone,
            };

            var popup = new CTConfirmationPopup(viewModel);
            await NavPage.PushModalAsync(popup, false);
        }

        /// <summary>
        /// Approved comes from the Call button and Denied from the Proceed button. Any other
        /// response does nothing.
        /// </summary>
        private async Task PopupOnCloseResponse(CTConfirmationResponse response)
        {
            switch (response)
            {
                case CTConfirmationResponse.Approved:
                    var property = _lookupPropertyService.GetCurrentProperty();

                    try
                    {
                        // Xamarin.Essentials throws ArgumentNullException for a null or empty
                        // number and FeatureNotSupportedException where dialing is unavailable.
                        // Every exception is swallowed so closing the popup never fails.
                        PhoneDialer.Open(property?.Phone?.FormatPhoneNumber());
                    }
                    catch (ArgumentNullException) { /* Nothing to do */ }
                    catch (FeatureNotSupportedException) { /* Nothing to do */ }
                    catch { /* Nothing to do */ }
                    
                    break;
                case CTConfirmationResponse.Denied:
                    await NewMaintenanceRequestAsync();
                    break;
            }
        }
        
        /// <summary>
        /// While HasNoTickets is true the toggle is ignored, so search cannot open on an empty
        /// list.
        /// </summary>
        private void ToggleSearch()
        {
            if (HasNoTickets)
                return;

            ShowSearch = !ShowSearch;
        }

        protected override Task OnAfterFetchAsync()
        {
            // Runs after every fetch, whether it succeeded or not.
            IsButtonTextVisible = true;
            return Task.CompletedTask;
        }

        protected override Task OnAfterFetchSuccessAsync()
        {
            ScrollToNewRequest?.Invoke();
            return Task.CompletedTask;
        }

        /// <summary>
        /// For example, FirstName "Sam" becomes " Sam", while null or whitespace gives an empty
        /// string, so text joined to it gets no stray space.
        /// </summary>
        protected override Task OnBeforeFetchAsync()
        {
            var name = _userContext?.GetUserInfo()?.FirstName;
            LogedUser = string.IsNullOrWhiteSpace(name) ? string.Empty : " " + name;
            return Task.CompletedTask;
        }

        protected override async Task OnTicketTappedAsync(BindableTicket ticket)
        {
            // The ticket id is passed as a container parameter so the details view model is built
            // for that ticket.
            var viewModel = DIContainer.Instance.Resolve<RequestDetailsViewModel>(ticket.Id.ToDIParameter());
            var page = PageResolver.ResolvePage<RequestDetailsViewModel>(viewModel);

            await NavPage.PushPageAsync(page, true);
        }
        #endregion

        #region - Overrides -
        public override void OnAppearing()
        {
            base.OnAppearing();
            // Sends false as a string under the SetStatusBarToLight message through
            // MessagingCenter.
            MessagingCenter.Send(false.ToString(), "SetStatusBarToLight");
            // This subscription is what makes UserFilterInput changes trigger the filter. Before
            // the first appearance, typing has no effect.
            PropertyChanged += MaintenancePageViewModel_PropertyChanged;
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        #endregion

        /// <summary>
        /// Closes the search first, then reloads through the base, which runs the fetch hooks
        /// again.
        /// </summary>
        public async Task ReloadUI()
        {
            ShowSearch = false;
            await LoadDataAsync();
        }

        protected override void OnLocalizationChanged(System.Globalization.CultureInfo obj)
        {
            base.OnLocalizationChanged(obj);
            // Task.WhenAll wraps the single reload task and is not awaited, so this override
            // returns before the reload finishes.
            Task.WhenAll(ReloadUI());
        }
    }
}
