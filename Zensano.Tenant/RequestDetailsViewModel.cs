/*
 * Shows one maintenance ticket's details and log history to a tenant, loading them when the page
 * appears. LoadDetails fetches the ticket, compares its status id with the "Open" status lookup,
 * fills the display properties and adds the logs with the last one flagged. A ticket that is not
 * open is marked read, and the nav bar is reloaded the first time this happens. Three private
 * flags connect LoadDetails, LinkToChatAsync and OnDisappearing: leaving a non-open ticket that
 * was marked read shows a SeenByTenantPage modal, unless the page is being left to open the chat.
 */
using Autofac;
using Zensano.Data;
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
    public class RequestDetailsViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        private readonly ILookupService _lookupService;
        private readonly NavBarViewModel _navBarViewModel;
        private readonly ITicketService _ticketService;
        private float _disableFrameOpacity;
        /// <summary>
        /// Set when LoadDetails marks a non-open ticket read; OnDisappearing clears it when it
        /// shows the seen modal, so the modal appears once for each marking.
        /// </summary>
        private bool _isMarkTicketAsRead;
        private bool _isOpen;
        private bool _isRequestFromChat;
        /// <summary>
        /// Limits the nav bar reload to the first non-open load of this instance, even though
        /// MarkTicketAsRead runs again on each refresh.
        /// </summary>
        private bool _seenByTenant;
        private string appointmentStartDateTime;
        private string categoryName;
        private string complaint;
        private bool hasLoadedDetails;
        private string imageName;
        private bool isLoadingDetails;
        private bool noTicketLogs;
        private string subject;
        private string ticketdateCreated;
        private string ticketNumber;
        private string unitName;
        /// <summary>
        /// True while the page is being left for the chat page, which suppresses the seen modal;
        /// OnAppearing resets it.
        /// </summary>
        private bool _isLinkToChat;

        /// <summary>
        /// TicketId defaults to Guid.Empty when not given, and every service call uses it.
        /// </summary>
        public RequestDetailsViewModel(ILookupService lookupService, ITicketService ticketService, Guid ticketId = default, bool invokedFromChatPage = false)
        {
            IsRequestFromChat = invokedFromChatPage;
            TicketId = ticketId;
            _lookupService = lookupService;
            _ticketService = ticketService;
            // The nav bar view model is taken from the container rather than injected, so it can
            // be reloaded after a ticket is marked read.
            _navBarViewModel = DIContainer.Instance.Resolve<NavBarViewModel>();
            TicketLogs = new ObservableCollectionFast<BindableTicketLog>();
            // Passing true bypasses the HasLoadedDetails guard, so a manual reload always fetches
            // again.
            ReloadDetailsCommand = new Command(async () => await LoadDetails(true));
            LinkToChatCommand = new AsyncCommand(LinkToChatAsync);
            // Starts in the loading state so the page shows a loading indicator before OnAppearing
            // calls LoadDetails.
            IsLoadingDetails = true;
            HasLoadedDetails = false;
            _isMarkTicketAsRead = false;
            _seenByTenant = false;
        }

        public string AppointmentStartDateTime
        {
            get => appointmentStartDateTime;
            set => SetProperty(ref appointmentStartDateTime, value);
        }

        public string CategoryName
        {
            get => categoryName;
            set => SetProperty(ref categoryName, value);
        }

        public string Complaint
        {
            get => complaint;
            set => SetProperty(ref complaint, value);
        }

        public float DisableFrameOpacity
        {
            get => _disableFrameOpacity;
            set => SetProperty(ref _disableFrameOpacity, value);
        }

        public bool HasAttachedImages => false;

        public bool HasLoadedDetails
        {
            get => hasLoadedDetails;
            set => SetProperty(ref hasLoadedDetails, value);
        }

        public string ImageName
        {
            get => imageName;
            set => SetProperty(ref imageName, value);
        }

        public bool IsLoadingDetails
        {
            get => isLoadingDetails;
            set => SetProperty(ref isLoadingDetails, value);
        }

        public bool IsOpen
        {
            get => _isOpen;
            set => SetProperty(ref _isOpen, value);
        }

        /// <summary>
        ///     Set to true if the request is invoked from the chat page
        /// </summary>
        public bool IsRequestFromChat
        {
            get => _isRequestFromChat;
            set
            {
                SetProperty(ref _isRequestFromChat, value);
                // Dims the frame when opened from chat: true gives 0.4, false gives 1.0.
                DisableFrameOpacity = value ? 0.4f : 1.0f;
                RaisePropertyChanged(nameof(DisableFrameOpacity));
            }
        }

        public ICommand LinkToChatCommand { get; }

        public bool NavbarPropertyInfoVisible => false;

        public bool NoTicketLogs
        {
            get => noTicketLogs;
            set => SetProperty(ref noTicketLogs, value);
        }

        [LocalizedString]
        public override string PageTitle => LocalizedString(nameof(Global.RequestDetails));

        public Command ReloadDetailsCommand { get; }

        public string Subject
        {
            get => subject;
            set => SetProperty(ref subject, value);
        }

        public string TicketDateCreated
        {
            get => ticketdateCreated;
            set => SetProperty(ref ticketdateCreated, value);
        }

        /// <summary>
        /// Plain auto-property with no change notification; changing it later does not reload
        /// anything until LoadDetails runs again.
        /// </summary>
        public Guid TicketId { get; set; }

        public ObservableCollectionFast<BindableTicketLog> TicketLogs { get; set; }

        public string TicketNumber
        {
            get => ticketNumber;
            set => SetProperty(ref ticketNumber, value);
        }

        public string UnitName
        {
            get => unitName;
            set => SetProperty(ref unitName, value);
        }

        private async Task LinkToChatAsync()
        {
            // Set before the push, because the push makes this page disappear and OnDisappearing
            // checks the flag.
            _isLinkToChat = true;
            var chatPageVM = DIContainer.Instance.Resolve<ChatPageViewModel>();
            chatPageVM.ClearChatMessageEntry();
            // Only Id and Subject are copied into the Ticket, which is enough to attach this
            // request to the chat as its task reference.
            var bindableTicket = new BindableTicket(new Ticket
            {
                Id = TicketId,
                Subject = Subject
            });
            chatPageVM.TaskReferenceViewModel_OnTaskSelected(bindableTicket);
            var chat = new ChatPage(chatPageVM);
            await NavPage.PushPageAsync(chat);
        }

        /// <summary>
        /// Without refreshRequest, a call returns at once when details were already loaded, so
        /// returning to the page does not fetch again.
        /// </summary>
        private async Task LoadDetails(bool refreshRequest = false)
        {
            if (HasLoadedDetails && !refreshRequest) return;

            IsLoadingDetails = true;
            try
            {
                // The logs are cleared before the fetch, so a failed reload leaves the list empty
                // rather than stale.
                TicketLogs.Clear();
                var ticketResult = await _ticketService.GetTicketDetails(TicketId);
                var ticket = new BindableTicketDetails(ticketResult);

                var lookups = await _lookupService.GetLookupAsync<MaintenanceTicketStatusLookup>();
                // First throws if no status has Abrv "Open" (compared ignoring case); the catch
                // below turns that into the error toast.
                var statusIdResult = lookups.First(s => s.Abrv.Equals("Open", StringComparison.InvariantCultureIgnoreCase)).Id;
                IsOpen = ticketResult.StatusId == statusIdResult;

                // Runs on every load of a non-open ticket, refreshes included.
                if (!IsOpen)
                {
                    _isMarkTicketAsRead = true;
                    await _ticketService.MarkTicketAsRead(TicketId);
                    if (_navBarViewModel != null && !_seenByTenant)
                    {
                        _navBarViewModel.ReloadData(true);
                        _seenByTenant = true;
                    }
                }

                TicketNumber = ticket.TicketNumber.ToString();
                // The localization key is "MaintenanceCategoryLookup." followed by the key built
                // from the category abbreviation.
                CategoryName = LocalizedString($"{"MaintenanceCategoryLookup"}.{ConstructLookupKey(ticket.CategoryAbrv)}");
                // The image is chosen from the raw category name, not from the abbreviation used
                // for the localized text.
                ProcesTicketDetailsImage(ticket.CategoryName);
                UnitName = ticket.UnitName;
                Subject = ticket.Subject;
                Complaint = ticket.Complaint;
                TicketDateCreated = ticket.TicketDateCreated;

                var results = await _ticketService.GetTicketLogs(TicketId);
                if (results != null && results.Any())
                {
                    TicketLogs.AddRange(results.Select(p => new BindableTicketLog(p, IsOpen)));
                    // The last item is removed and added again, which raises remove and add
                    // notifications for it so a bound list redraws it with IsLast set.
                    var lastTicketLog = TicketLogs.Last();
                    lastTicketLog.IsLast = true;
                    TicketLogs.RemoveAt(TicketLogs.Count - 1);
                    TicketLogs.Add(lastTicketLog);
                }
                else
                {
                    // Null and empty log results are handled the same way.
                    NoTicketLogs = true;
                }

                RaisePropertyChanged(nameof(TicketLogs));
                RaisePropertyChanged(nameof(HasAttachedImages));
                HasLoadedDetails = true;
            }
            catch (Exception)
            {
                await ToastProvider.ShowErrorToastAsync(LocalizedString(nameof(Global.ErrorLoadingRequestDetails)));
                HasLoadedDetails = false;
            }
            finally
            {
                // Runs on success and on failure, so the loading indicator always stops.
                IsLoadingDetails = false;
            }
        }

        /// <summary>
        /// Lowercases the name and compares it with exact strings, e.g. "Paint / Plaster" becomes
        /// "paint / plaster" and gives PaintPlasterRequest. A name matching no branch leaves
        /// ImageName unchanged, and a null name throws inside LoadDetails' try.
        /// </summary>
        private void ProcesTicketDetailsImage(string categoryName)
        {
            var categoryValue = categoryName.ToLower();
            if (categoryValue.Equals("electrical"))
                ImageName = Images.ElectricalRequest;
            else if (categoryValue.Equals("air conditioning"))
                ImageName = Images.AirConditioningRequest;
            else if (categoryValue.Equals("other"))
                ImageName = Images.OtherRequest;
            else if (categoryValue.Equals("appliances"))
                ImageName = Images.AppliancesRequest;
            else if (categoryValue.Equals("heat"))
                ImageName = Images.HeatRequest;
            else if (categoryValue.Equals("paint / plaster"))
                ImageName = Images.PaintPlasterRequest;
            else if (categoryValue.Equals("fire / safety"))
                ImageName = Images.FireSafetyRequest;
            else if (categoryValue.Equals("keys / locks"))
                ImageName = Images.KeysLocksRequest;
            else if (categoryValue.Equals("exterminator"))
                ImageName = Images.ExterminatorRequest;
            else if (categoryValue.Equals("plumbing"))
                ImageName = Images.PlumbingRequest;
            else if (categoryValue.Equals("carpentry"))
                ImageName = Images.CarpentryRequest;
            else if (categoryValue.Equals("windows screens"))
                ImageName = Images.WindowsScreensRequest;
        }

        public override void OnAppearing()
        {
            // Coming back from the chat page clears the flag, so a later exit can show the seen
            // modal again.
            _isLinkToChat = false;
            base.OnAppearing();
            // Not awaited; LoadDetails handles its own exceptions, and its guard skips the fetch
            // once details are loaded.
            _ = LoadDetails();
        }

        public override void OnDisappearing()
        {
            // Only a non-open ticket that was marked read, and left other than through the chat
            // link, triggers the modal.
            if (!IsOpen && !_isLinkToChat && _isMarkTicketAsRead)
            {
                // Cleared before the push so the modal is shown once until the next marking.
                _isMarkTicketAsRead = false;
                _ = Task.Run(async () => await NavPage.PushRgPluginsModalAsync(new SeenByTenantPage(NavPage)));
            }
            base.OnDisappearing();
        }
    }
}
