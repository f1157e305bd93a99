/*
 * Builds the bindable data for a maintenance ticket list screen. At construction, the abstract
 * base view model looks up the "Open" ticket status on the main thread. GetTickets then waits for
 * that status, sets the appointment disclaimer and fetches the tickets. It wraps each ticket in a
 * BindableTicket and sorts them into scheduled, open and closed groups held by
 * BindableTicketGroups. Subclasses hook in through the virtual On...Async methods, and
 * LoadDataAsync runs OnBeforeLoadAsync before GetTickets. BindableTicketLog turns localized log
 * message keys into display text.
 */
using Zensano.Data;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public abstract class BaseMaintenanceListViewModel : BaseViewModel
    {
        protected bool hasNoTickets;
        protected bool isLoading;
        /// <summary>
        /// Completed once by the constructor's main-thread callback and awaited by every GetTickets
        /// call, so tickets are never built before the open status is known. If the lookup fails,
        /// each later await rethrows and GetTickets ends in its catch. If no status matches "Open",
        /// the result is null.
        /// </summary>
        protected TaskCompletionSource<MaintenanceTicketStatusLookup> tcsTicketOpenStatus = new TaskCompletionSource<MaintenanceTicketStatusLookup>();
        private readonly ILookupPropertyService _lookupPropertyService;
        private string _ticketAppointmentDisclaimer;
        private bool _isTicketDisclaimerEnabled;
        /// <summary>
        /// These three lists are replaced, not cleared, on each ProcessTickets call.
        /// </summary>
        public List<BindableTicket> _closedTickets;
        public List<BindableTicket> _ticketsWithAppointment;
        public List<BindableTicket> _ticketsWithoutAppointment;

        /// <summary>
        /// Static, so it is shared by all instances. It holds 10 until a GetTickets call reaches
        /// the count below, which overwrites it.
        /// </summary>
        public static int CreatedInLastTwoHour = 10;

        public BaseMaintenanceListViewModel(ILookupService lookupService, ILookupPropertyService lookupPropertyService, ITicketService ticketService)
        {
            TicketService = ticketService ?? throw new ArgumentNullException(nameof(ticketService));
            this._lookupPropertyService = lookupPropertyService;

            // The work is queued, so the constructor returns before the lookup starts. Any failure
            // is stored in the completion source instead of escaping the callback.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var openStatus = await lookupService.GetLookupAsync<MaintenanceTicketStatusLookup>();
                    // The status abbreviation is matched case-insensitively. TrySetResult does not
                    // throw if the source is already completed.
                    this.tcsTicketOpenStatus.TrySetResult(openStatus.FirstOrDefault(s => string.Equals(s.Abrv, "Open", StringComparison.InvariantCultureIgnoreCase)));
                }
                catch (Exception ex)
                {
                    this.tcsTicketOpenStatus.TrySetException(ex);
                }
            });
        }

        protected ITicketService TicketService { get; }

        public BindableTicketGroups BindableTicketGroups { get; set; }

        public bool HasNoTickets
        {
            get { return this.hasNoTickets; }
            set { SetProperty(ref this.hasNoTickets, value); }
        }

        public bool IsLoading
        {
            get { return this.isLoading; }
            set { SetProperty(ref this.isLoading, value); }
        }

        public string TicketAppointmentDisclaimer
        {
            get { return this._ticketAppointmentDisclaimer; }
            set { SetProperty(ref this._ticketAppointmentDisclaimer, value); }
        }

        public bool IsTicketDisclaimerEnabled 
        {
            get => this._isTicketDisclaimerEnabled;
            set => SetProperty(ref this._isTicketDisclaimerEnabled, value);
        }

        protected async Task LoadDataAsync()
        {
            await OnBeforeLoadAsync();
            await GetTickets();
        }

        /// <summary>
        /// Runs in GetTickets' finally block after success or failure, just before IsLoading is
        /// cleared.
        /// </summary>
        protected virtual Task OnAfterFetchAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs only after the new groups are built and announced.
        /// </summary>
        protected virtual Task OnAfterFetchSuccessAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnBeforeFetchAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnBeforeLoadAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnTicketTappedAsync(BindableTicket ticket)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// An unopen ticket goes to closed even if it has an appointment. Open tickets split on
        /// AppointmentIsSet. For example, an open ticket with an appointment becomes scheduled, an
        /// open one without becomes open, and any other becomes closed.
        /// </summary>
        protected void ProcessTickets(List<BindableTicket> activeTickets)
        {
            _closedTickets = new List<BindableTicket>();
            _ticketsWithAppointment = new List<BindableTicket>();
            _ticketsWithoutAppointment = new List<BindableTicket>();

            foreach (var bindableTicket in activeTickets)
            {
                if (!bindableTicket.IsOpen)
                {
                    _closedTickets.Add(bindableTicket);
                }
                else
                {
                    if (bindableTicket.AppointmentIsSet)
                        _ticketsWithAppointment.Add(bindableTicket);
                    else
                        _ticketsWithoutAppointment.Add(bindableTicket);
                }
            }

            this.BindableTicketGroups = new BindableTicketGroups(_ticketsWithAppointment, _ticketsWithoutAppointment, _closedTickets);


            // Group headers are shown only for groups with at least one ticket.
            if (_ticketsWithAppointment.Count > 0)
                this.BindableTicketGroups.ScheduledTickets.NameIsVisible = true;

            if (_ticketsWithoutAppointment.Count > 0)
                this.BindableTicketGroups.OpenTickets.NameIsVisible = true;

            if (_closedTickets.Count > 0)
                this.BindableTicketGroups.ClosedTickets.NameIsVisible = true;
        }

        /// <summary>
        /// Refreshes the list. It runs the before hook, shows loading, waits for the open status
        /// and sets the disclaimer. It then fetches, wraps and groups the tickets, publishes them
        /// and runs the success hook.
        /// </summary>
        public async Task GetTickets()
        {
            try
            {
                await OnBeforeFetchAsync();

                HasNoTickets = false;
                IsLoading = true;

                // Suspends until the constructor's lookup finishes, and rethrows its exception if
                // it failed.
                var openStatus = await this.tcsTicketOpenStatus.Task;

                var disclaimerTxt = string.Empty;
                // A null service or null current property counts as disabled.
                this.IsTicketDisclaimerEnabled = _lookupPropertyService?.GetCurrentProperty()?.IsTicketAppointmentDisclaimerEnabled ?? false;

                if (this.IsTicketDisclaimerEnabled)
                {
                    disclaimerTxt = _lookupPropertyService?.GetCurrentProperty()?.TicketAppointmentDisclaimer;
                }

                // The localized default text is used when the disclaimer is disabled or its text
                // is null or empty.
                TicketAppointmentDisclaimer = !string.IsNullOrEmpty(disclaimerTxt) ? disclaimerTxt : LocalizedString("DefaultTicketAppointmentDisclaimer");

                var allTickets = await TicketService.GetTickets();

                var tickets = allTickets
                    .Select(ticket => new BindableTicket(ticket, openStatus, OnTicketTappedAsync))
                    .ToList();

                // The absolute value also counts creation times up to 2 hours ahead of now. For
                // example, a ticket created 90 minutes ago gives -1.5 hours, which counts, while
                // one created 3 hours ago does not.
                CreatedInLastTwoHour = allTickets.Where(ticket => Math.Abs((ticket.DateCreated.ToLocalTime() - DateTime.Now).TotalHours) < 2).Count();

                ProcessTickets(tickets);

                // True only when all three groups are empty.
                HasNoTickets = !BindableTicketGroups.BindableTickets.Any(ticketGroup => ticketGroup.Any());

                // The BindableTicketGroups setter raises no notification itself, so bindings are
                // told here that the groups changed.
                RaisePropertyChanged(nameof(BindableTicketGroups));
                await OnAfterFetchSuccessAsync();
            }
            catch
            {
                await ToastProvider.ShowGenericErrorToastAsync();
            }
            finally
            {
                await OnAfterFetchAsync();
                IsLoading = false;
            }

        }

        /// <summary>
        /// Left as a no-op, so nothing is reset before a reload.
        /// </summary>
        public override void PreReloadData()
        {
            return;
        }
    }

    /// <summary>
    /// Flattens a Ticket into display strings, styling values and a tap command whose action is
    /// supplied by the list view model.
    /// </summary>
    public class BindableTicket
    {
        private readonly Func<BindableTicket, Task> _onTicketTapped;

        public BindableTicket(
            Ticket ticket, 
            MaintenanceTicketStatusLookup statusOpen = null,
            Func<BindableTicket, Task> onTicketTapped = null)
        {
            // Counts calendar days in local time, not elapsed hours. A ticket created at 23:50
            // yesterday and viewed at 00:10 today gives 1, which shows "Yesterday". Creation dates
            // in the future give a negative count and fall through to the MM/dd/yy format.
            int days = (DateTime.Now.Date - ticket.DateCreated.ToLocalTime().Date).Days;

            Id = ticket.Id;
            Subject = ticket.Subject;
            UnitName = ticket.UnitName;
            TicketNumber = ticket.TicketNumber.ToString();
            DateCreated = days == 1 
                ? LocalizedString("YesterdayFirstCapitalized")
                : days == 0 
                    ? LocalizedString("TodayFirstCapitalized") 
                    : ticket.DateCreated.ToLocalTime().ToString("MM/dd/yy");
            Complaint = ticket.Complaint;

            AppointmentIsSet = ticket.AppointmentIsSet;

            // AppointmentDate stays null unless a date exists and the appointment flag is set.
            // Unlike DateCreated, the date is formatted without conversion to local time.
            if (ticket.AppointmentDate != null && ticket.AppointmentIsSet)
            {
                string apptDateString = ticket.AppointmentDate.Value.ToString("MM/dd/yy") + " @ " + ticket.AppointmentDate.Value.ToString("h:mm tt");
                AppointmentDate = apptDateString;
            }

            // Compares the ticket's status with the resolved "Open" status.
            IsOpen = ticket.StatusId == statusOpen?.Id;

            _onTicketTapped = onTicketTapped;

            // Tapping passes this ticket to the delegate given at construction.
            TappedCommand = new AsyncCommand(OnTicketTappedAsync);

            // Open tickets get padded, highlighted appointment text and dark text, while unopen
            // ones get no highlight and gray text.
            AppointmentItemPadding = IsOpen ? new Thickness(12, 4) : new Thickness(0, 4);
            AppointmentTextBackgroundColor = IsOpen ? Colors.CasaLightGreen : Color.Transparent;
            TextColor = IsOpen ? Colors.DarkBlueTextColor : Colors.Gray; 
            IconBackgroundColor = IsOpen ? Colors.GreyBlue : Color.Transparent;
        }

        public string AppointmentDate { get; set; }

        public bool AppointmentIsSet { get; set; }

        public Thickness AppointmentItemPadding { get; set; }

        public Color AppointmentTextBackgroundColor { get; set; }

        public string Complaint { get; set; }

        public string DateCreated { get; set; }

        public bool HasUnreadNotifications => UnreadNotificationCount > 0;

        public Color IconBackgroundColor { get; set; }

        public Guid Id { get; set; }

        public bool IsOpen { get; set; }

        public string Subject { get; set; }

        public ICommand TappedCommand { get; set; }

        public Color TextColor { get; set; }

        public string TicketNumber { get; set; }

        public string UnitName { get; set; }

        public int UnreadNotificationCount { get; set; }

        private Task OnTicketTappedAsync()
        {
            return _onTicketTapped(this);
        }

        private string LocalizedString(string nameofKey)
        {
            return ResourceLoader.Instance.GetString(nameofKey).Value;
        }
    }

    /// <summary>
    /// The group is itself a list of the tickets copied at construction, so it can be bound as a
    /// grouped collection. Tickets keeps a reference to the list that was passed in.
    /// </summary>
    public class BindableTicketGroup : List<BindableTicket>, INotifyPropertyChanged
    {
        private bool _nameIsVisible;

        public BindableTicketGroup(string name, List<BindableTicket> tickets) : base(tickets)
        {
            Name = name;
            Tickets = tickets;
        }

        [LocalizedString]
        public string Name { get; private set; }

        public bool NameIsVisible
        {
            get { return this._nameIsVisible; }
            set 
            { 
                SetProperty(ref this._nameIsVisible, value);
            }
        }

        public List<BindableTicket> Tickets { get; private set; }

        /// <summary>
        /// The explicit add and remove accessors store handlers in this private field, which
        /// RaisePropertyChanged invokes.
        /// </summary>
        event PropertyChangedEventHandler _propertyHandler;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyHandler += value; }
            remove { _propertyHandler -= value; }
        }

        protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            _propertyHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false without raising the event when the value is equal. This suppresses
        /// redundant notifications.
        /// </summary>
        protected bool SetProperty<T>(ref T prop, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (object.Equals(prop, value))
            { return false; }
            prop = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

    }

    /// <summary>
    /// Builds the three groups in a fixed order of scheduled, open and closed. The collection order
    /// is the display order of the grouped list.
    /// </summary>
    public class BindableTicketGroups : BaseViewModel
    {
        public BindableTicketGroups(List<BindableTicket> scheduledTickets, List<BindableTicket> openTickets, List<BindableTicket> closedTickets)
        {
            ScheduledTickets = new BindableTicketGroup("Scheduled", scheduledTickets);
            OpenTickets = new BindableTicketGroup("Open", openTickets);
            ClosedTickets = new BindableTicketGroup("Closed", closedTickets);

            BindableTickets = new ObservableCollectionFast<BindableTicketGroup>
            {
                ScheduledTickets,
                OpenTickets,
                ClosedTickets
            };

            RaisePropertyChanged(nameof(BindableTickets));
        }

        public ObservableCollectionFast<BindableTicketGroup> BindableTickets { get; private set; }

        public BindableTicketGroup ClosedTickets {  get; private set; }

        public BindableTicketGroup OpenTickets { get; private set; }

        public BindableTicketGroup ScheduledTickets {  get; private set; }
    }

    /// <summary>
    /// Wraps one ticket log entry for display. It also tracks whether the entry is the last one and
    /// whether its ticket is open.
    /// </summary>
    public class BindableTicketLog : BaseViewModel
    {
        public bool isLast;
        private bool ticketIsOpen;

        public BindableTicketLog(TicketLogDto ticketLog, bool ticketIsOpen)
        {
            // Each message key is localized. When arguments are present, they are placed into the
            // localized text with string.Format. A null Messages leaves the result null.
            List<string> messages = ticketLog.Messages?.Select(msg =>
            {
                return msg.Arguments == null || msg.Arguments.Length == 0
                    ? LocalizedString(msg.Key)
                    : string.Format(LocalizedString(msg.Key), msg.Arguments);
            })
            .ToList();

            // Message stays null when there are no messages. Several messages are joined with one
            // per line.
            if (messages != null && messages.Any())
            {
                Message = string.Join(Environment.NewLine, messages);
            }

            Id = ticketLog.Id;
            // Formatted as "MM/dd/yy @ h:mm tt" from the stored value, with no local-time
            // conversion.
            DateCreated = ticketLog.DateCreated.ToString("MM/dd/yy") + " @ " + ticketLog.DateCreated.ToString("h:mm tt");
            IsLast = false;
            this.ticketIsOpen = ticketIsOpen;
        }

        public string DateCreated { get; set; }
        public Guid Id { get; set; }

        /// <summary>
        /// Starts false. Only this setter changes it, and the setter raises change notification.
        /// </summary>
        public bool IsLast
        {
            get => isLast; 
            set => SetProperty(ref isLast, value); 
        }

        /// <summary>
        /// True only for the last entry of an open ticket.
        /// </summary>
        public bool IsLastOnOpenTicket => IsLast && ticketIsOpen;

        public string Message { get; set; }

    }
}
