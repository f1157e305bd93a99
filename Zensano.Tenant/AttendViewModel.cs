/*
 * A view model for a page where the signed-in tenant turns attendance at one event on or off and
 * manages the guests they bring, then submits both. The constructor queues GetEventData on the
 * main thread. It loads the event detail and sets the switch from it, and only then marks the data
 * as loaded. After that, switch toggles and guest additions or removals change
 * EventDetailData.AttendeesRegistered locally, and ReloadGuestVariable refreshes the bindings of
 * the computed display properties. Submit copies the BindableGuest list back into EventDetailData
 * and sends it through UpdateEventAsync. BindableGuest wraps an EventGuest with display-ready name
 * and initials.
 */
using Autofac;
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Tenant.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class AttendViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        private readonly IEventService _eventsService;
        private readonly IUserService _userService;
        private readonly IUserContext _userContext;
        private readonly ILookupPropertyService _lookupPropertyService;

        private EventDetailDto _eventDetailData;
        private Guid _eventId;

        private bool _attendSwitch;
        private bool _submitIsEnabled;
        /// <summary>
        /// Stays false until the loaded IsParticipating value has been copied into AttendSwitch.
        /// This keeps that first assignment from counting as a user change, which would alter the
        /// registered count or enable submit.
        /// </summary>
        private bool _defaultDataLoaded;
        private bool _isBusy;

        public List<BindableGuest> EventGuests { get; set; } = new List<BindableGuest>();

        public AttendViewModel(IEventService eventsService, IUserService userService, IUserContext userContext, ILookupPropertyService lookupPropertyService, Guid eventId)
        {
            _eventsService = eventsService;
            _userService = userService;
            _userContext = userContext;
            _lookupPropertyService = lookupPropertyService;
            _eventId = eventId;

            SubmitIsEnabled = false;
            IsUserProfilePhotoSelected = false;
            EventGuests = new List<BindableGuest>();
            EventDetailData = new EventDetailDto();

            ButtonSubmitCommand = new AsyncCommand(HandleButtonSubmitCommand);
            RemoveFromListCommand = new AsyncCommand<BindableGuest>(HandleRemoveFromListCommand);
            ButtonAddGuestCommand = new AsyncCommand<string>(HandleButtonAddGuestCommand);

            // Loading is not awaited here, so the constructor returns first and bindings briefly
            // see the empty EventDetailDto created above.
            Device.BeginInvokeOnMainThread(async () => await GetEventData(_eventId));
        }

        /// <summary>
        /// Once data is loaded, each assignment moves AttendeesRegistered by one. For example, 5
        /// registered becomes 6 when turned on and goes back to 5 when turned off. Each assignment
        /// also enables submit.
        /// </summary>
        public bool AttendSwitch
        {
            get => _attendSwitch;
            set
            {
                SetProperty(ref _attendSwitch, value);
                if (_defaultDataLoaded)
                {
                    EventDetailData.IsParticipating = value;
                    SubmitIsEnabled = true;
                    EventDetailData.AttendeesRegistered += value ? 1 : -1;
                    ReloadGuestVariable();
                }
            }
        }
        public bool SubmitIsEnabled
        {
            get => _submitIsEnabled;
            set => SetProperty(ref _submitIsEnabled, value);
        }
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string UserInitials { get; set; }
        public bool IsUserProfilePhotoSelected { get; set; }
        public Uri SelectedProfilePhotoSource { get; set; }

        public ICommand ButtonSubmitCommand { get; }
        public ICommand RemoveFromListCommand { get; }
        public ICommand ButtonAddGuestCommand { get; }
        public EventDetailDto EventDetailData
        {
            get => _eventDetailData;
            set => SetProperty(ref _eventDetailData, value);
        }


        public override string PageTitle => EventDetailData?.Name ?? string.Empty;
        public override string LeftIcon => Images.BlueLeftArrow18;
        public override EventHandler LeftIconClick => null;
        public override Color LeftIconColor => Color.Default;

        /// <summary>
        /// An attendee limit of 0, or no event data, is shown as unlimited.
        /// </summary>
        public string AttendeesAllowed => (EventDetailData?.AttendeesLimit ?? 0) == 0 ? "∞" : EventDetailData.AttendeesLimit.ToString();
        public string Occupancy => $"{EventDetailData?.AttendeesRegistered.ToString()} / {AttendeesAllowed}";
        /// <summary>
        /// Open while seats remain or the limit is 0. For example, limit 10 with 9 registered gives
        /// 1 &gt; 0, which is open; 10 registered gives 0, which is closed.
        /// </summary>
        public bool IsAdmissionOpen => ((EventDetailData?.AttendeesLimit ?? 0) - (EventDetailData?.AttendeesRegistered ?? 0)) > 0 || (EventDetailData?.AttendeesLimit ?? 0) == 0;

        /// <summary>
        /// For guests, a null GuestsAllowed means unlimited, whereas for attendees the unlimited
        /// marker is 0.
        /// </summary>
        public string GuestsAllowed => EventDetailData.GuestsAllowed == null ? "∞" : EventDetailData.GuestsAllowed.ToString();
        public string GuestsOccupancy => $"{EventGuests?.Count.ToString() ?? "0"} / {GuestsAllowed}";
        /// <summary>
        /// Guests also count toward AttendeesRegistered, so the count can pass the limit. For
        /// example, limit 10 with 12 registered gives -2 &lt;= 0, which is reached. A limit of 0
        /// never counts as reached.
        /// </summary>
        public bool AttendeesLimitReached => (EventDetailData?.AttendeesLimit - (EventDetailData?.AttendeesRegistered ?? 0)) <= 0 && EventDetailData?.AttendeesLimit != 0;
        /// <summary>
        /// Counts the local guest list. For example, 2 allowed with 2 listed gives 0, which is
        /// reached. When GuestsAllowed is null, the lifted subtraction is null and the comparison
        /// is false.
        /// </summary>
        public bool GuestsLimitReached => (EventDetailData?.GuestsAllowed - (EventGuests?.Count ?? 0)) <= 0 && EventDetailData.GuestsAllowed != null;
        public bool AbleToAddGuests => !GuestsLimitReached && !AttendeesLimitReached;
        public bool ShowAdviceToAddGuests => AbleToAddGuests && !(EventGuests?.Any() ?? false);

        [LocalizedString] public string AdviceToConfirmAttendance => LocalizedString("EventsAdviceText1");
        public string AllowedToBringingGuests => LocalizedString("EventsAdviceText2") + " " + GuestsAllowed + " " + LocalizedString("people") + ".";
        public string AttendeesText => LocalizedString("Attendees");
        public string MeText => LocalizedString("Me");
        public string AttendingText => LocalizedString("Attending");
        public string LimitReachedText => LocalizedString("AttendeeLimitReached");
        public string AddGuestText => "+ " + LocalizedString("AddGuest");
        public string SubmitText => LocalizedString("Submit");
        /// <summary>
        /// The switch stays usable for someone already attending, so they can still leave a full
        /// event.
        /// </summary>
        public bool IsAttendSwitchEnabled => !AttendeesLimitReached || AttendSwitch;

        public override void OnAppearing()
        {
            base.OnAppearing();
        }
        
        /// <summary>
        /// The order matters: AttendSwitch is set before _defaultDataLoaded so the loaded value
        /// does not shift the count. A null detail pops the page before any of that happens.
        /// </summary>
        private async Task GetEventData(Guid eventId)
        {
            IsBusy = true;
            var eventDetails = await _eventsService?.GetEventDetailAsync(eventId);
            EventDetailData = eventDetails;
            if (EventDetailData == null)
            {
                await NavPage.PopPageAsync();
                return;
            }
            AttendSwitch = EventDetailData.IsParticipating;
            _defaultDataLoaded = true;

            RaisePropertyChanged(nameof(IsAttendSwitchEnabled));
            RaisePropertyChanged(nameof(PageTitle));
            RaisePropertyChanged(nameof(AttendeesAllowed));
            RaisePropertyChanged(nameof(GuestsAllowed));
            RaisePropertyChanged(nameof(AllowedToBringingGuests));
            ReloadGuestVariable();
            await LoadUserInfo();
            GetEventGuests();
            IsBusy = false;
        }
        /// <summary>
        /// Any exception while reading the user or the photo sends the app to the PIN entry page.
        /// The finally block still raises notifications, because these three are plain properties
        /// that do not notify on their own.
        /// </summary>
        public async Task LoadUserInfo()
        {
            try
            {
                var userInfo = _userContext.GetUserInfo();
                UserInitials = userInfo?.GetInitials();

                Guid? profilePhotoId = await _userService.GetProfilePhotoIdAsync();

                // An empty Guid is treated the same as having no profile photo.
                if (profilePhotoId != null && profilePhotoId != Guid.Empty)
                {
                    SelectedProfilePhotoSource = new Uri(_userService.GetTenantUserPhotoUrl(profilePhotoId.Value));
                    IsUserProfilePhotoSelected = true;
                }
                else
                    IsUserProfilePhotoSelected = false;
            }
            catch
            {
                ((App)Application.Current).ShowEnterPinPage();
                return;
            }
            finally
            {
                RaisePropertyChanged(nameof(UserInitials));
                RaisePropertyChanged(nameof(SelectedProfilePhotoSource));
                RaisePropertyChanged(nameof(IsUserProfilePhotoSelected));
            }
        }

        /// <summary>
        /// When the event has no guest list, EventGuests keeps its current value. Either way, the
        /// dependent properties are refreshed.
        /// </summary>
        private void GetEventGuests()
        {
            var guests = EventDetailData?.EventGuests?.Select(eg => new BindableGuest(eg)).ToList();
            if (guests != null)
            {
                EventGuests = new List<BindableGuest>(guests);
            }
            
            ReloadGuestVariable();
        }
        
        /// <summary>
        /// The local guest list replaces the detail's guests, so removals made on this page are
        /// part of the update sent.
        /// </summary>
        private async Task HandleButtonSubmitCommand()
        {
            IsBusy = true;
            EventDetailData.EventGuests = EventGuests.Select(bindableGuest => new EventGuest
            {
                Id = bindableGuest.Id,
                FirstName = bindableGuest.FirstName,
                LastName = bindableGuest.LastName,
                Email = bindableGuest.GuestEmail,
                IsMinor = bindableGuest.GuestIsMinor,
                IsResident = bindableGuest.GuestIsResident
            }).ToList();
            var isSuccess = await _eventsService.UpdateEventAsync(EventDetailData);
            // A successful update that leaves the user not attending and with no guests just
            // returns to the previous page, skipping the success screen.
            if (isSuccess && !AttendSwitch && (EventDetailData.EventGuests == null || !EventDetailData.EventGuests.Any()))
            {
                await NavPage.PopPageAsync();
                IsBusy = false;
                return;
            }

            if (isSuccess)
            {
                // The updated detail is handed to the success view model as a container parameter.
                // Submit then stays disabled until the next change.
                var viewModel = DIContainer.Instance.Resolve<SuccessfulEventAttendanceViewModel>(new Autofac.Core.Parameter[] { EventDetailData.ToDIParameter() });
                var page = PageResolver.ResolvePage(viewModel);
                await NavPage.PushPageAsync(page);
                SubmitIsEnabled = false;
            }
            else
            {
                await ToastProvider.ShowGenericErrorToastAsync();
            }
            
            IsBusy = false;
        }

        private async Task HandleButtonAddGuestCommand(string arg)
        {
            // The occupancy strings are captured at this moment for display on the add-guest page.
            // AddGuest is passed as the callback that page uses to hand back a new guest.
            var bindEvent = new EventData
            {
                PropertyName = EventDetailData.Name,
                AttendeesOccupancy = Occupancy,
                GuestsOccupancy = GuestsOccupancy
            };

            var viewModel = new AddGuestViewModel(_lookupPropertyService, AddGuest, bindEvent);
            var page = PageResolver.ResolvePage(viewModel);
            await NavPage.PushPageAsync(page);
        }

        private Task HandleRemoveFromListCommand(BindableGuest arg)
        {
            // Removes the clicked instance by reference, since BindableGuest defines no equality.
            // A new list is assigned rather than modifying the old one. Each guest counted as one
            // registered attendee, so the count drops by one.
            EventGuests = EventGuests.Where(eg => eg != arg).ToList();
            EventDetailData.AttendeesRegistered--;
            SubmitIsEnabled = true;
            ReloadGuestVariable();
            return Task.CompletedTask;
        }

        private void AddGuest(EventGuest eventGuest)
        {
            // Appends into a new list and counts the guest as one more registered attendee. This
            // mirrors HandleRemoveFromListCommand.
            EventGuests = EventGuests.Append(new BindableGuest(eventGuest)).ToList();
            EventDetailData.AttendeesRegistered++;
            SubmitIsEnabled = true;
            ReloadGuestVariable();
        }

        /// <summary>
        /// The listed properties are computed from EventDetailData and EventGuests and raise
        /// nothing themselves. Every change to either must call this, or the view shows stale
        /// counts and limit states.
        /// </summary>
        private void ReloadGuestVariable()
        {
            RaisePropertyChanged(nameof(Occupancy));
            RaisePropertyChanged(nameof(IsAdmissionOpen));
            RaisePropertyChanged(nameof(EventGuests));
            RaisePropertyChanged(nameof(GuestsOccupancy));
            RaisePropertyChanged(nameof(AttendeesLimitReached));
            RaisePropertyChanged(nameof(GuestsLimitReached));
            RaisePropertyChanged(nameof(AbleToAddGuests));
            RaisePropertyChanged(nameof(ShowAdviceToAddGuests));
            RaisePropertyChanged(nameof(IsAttendSwitchEnabled));
        }
    }

    /// <summary>
    /// A display wrapper built from an EventGuest. HandleButtonSubmitCommand maps it back to an
    /// EventGuest using Id, names, email and the two flags.
    /// </summary>
    public class BindableGuest
    {
        public BindableGuest(EventGuest eventGuest)
        {
            // Id is read without a null check, so eventGuest must not be null.
            Id = eventGuest.Id;
            FirstName = eventGuest?.FirstName;
            LastName = eventGuest?.LastName;
            // Initials take the first character of each name, so both names must be non-empty. For
            // example, "Ana" and "Ruiz" give "AR".
            GuestInitials = FirstName.Substring(0, 1) + LastName.Substring(0, 1);
            GuestName = FirstName + " " + LastName;
            GuestEmail = eventGuest?.Email;
            GuestIsMinor = eventGuest?.IsMinor ?? false;
            GuestIsResident = eventGuest?.IsResident ?? false;
        }
        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string GuestInitials { get; set; }
        public string GuestName { get; set; }
        public string GuestEmail { get; set; }
        public bool GuestIsMinor { get; set; }
        public bool GuestIsResident { get; set; }
    }
}
