/*
 * Backs an event's detail page. When the page appears, it loads the event from the event service
 * and treats a missing attendee limit as 0. It then sets the button label, the advice text, the
 * image state and whether the attend button is enabled, and raises change notices for the computed
 * display strings. After that it builds initials badges for the event's guests, adding the current
 * user's badge if they take part. The attend command opens the attend page for the loaded event,
 * but only while the button is enabled.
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
	public class EventDetailViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        readonly IEventService _eventsService;
        readonly IUserService _userService;
        readonly IUserContext _userContext;

        EventDetailDto _eventDetailData;
        Guid _eventId;
        bool _isUpcomingEvent;
        bool _isBusy;
        bool _isAdviceVisible;
        bool _isEventImage;
        string _adviceMessage;
        string _buttonAttendees;
        bool _isButtonEnabled;
        /// <summary>
        /// Set while GetEventData runs, so an OnAppearing call that arrives during a load returns
        /// at once instead of starting a second one. It is cleared on both the success path and the
        /// null-data path.
        /// </summary>
        bool _debounceProtector;

        List<GuestInitial> _attendeesInitials;

        ImageSource _eventImage;

        public EventDetailViewModel(IEventService eventsService, IUserService userService, IUserContext userContext, Guid eventId, bool isUpcomingEvent = true)
        {
            _eventsService = eventsService;
            _userService = userService;
            _userContext = userContext;
            _eventId = eventId;
            // Assigned through the property, so SetProperty raises a change notice for bindings.
            IsUpcomingEvent = isUpcomingEvent;

            ButtonAttendeesCommand = new AsyncCommand(HandleButtonAttendeesCommand);
        }

		public string Occupancy
        {
            get
            {
                // Example: 12 registered with a limit of 0 gives "12 / ∞". Before any data loads,
                // the result is " / 0".
                return $"{EventDetailData?.AttendeesRegistered.ToString()} / {AttendeesAllowed}";
            }
        }

        public string EventDate
        {
            get
            {
                // Converts to device local time and always uses month/day/year with a 12-hour
                // clock.
                return EventDetailData?.StartDate.ToLocalTime().ToString("MM/dd/yyyy @ hh:mm tt");
            }
        }

        public string EventLocation
        {
            get
            {
                return $"{ EventDetailData?.PropertyName } @ {EventDetailData?.EventLocation}";
            }
        }

        public string EventDescription
        {
            get
            {
                return EventDetailData?.Description;
            }
        }

        public string GuestsAllowed
        {
            get
            {
                // A null guest limit means no cap and is shown as "∞".
                return EventDetailData?.GuestsAllowed != null ? EventDetailData?.GuestsAllowed.Value.ToString() : "∞";
            }
        }

        public string AttendeesAllowed
        {
            get
            {
                // A limit of 0 means unlimited. Because GetEventData replaces a null limit with 0,
                // a missing limit also shows "∞". With no data, the comparison is false and the
                // null string falls back to "0".
                return EventDetailData?.AttendeesLimit == 0 ? "∞" : EventDetailData?.AttendeesLimit.ToString() ?? "0";
            }
        }

        public bool IsAdmissionOpen
        {
            get
            {
                // Example: limit 20 with 20 registered gives 0 > 0, which is false, and the limit
                // is not 0, so admission is closed. A limit of 0 is always open. With no data,
                // both lifted comparisons are false.
                return EventDetailData?.AttendeesLimit - EventDetailData?.AttendeesRegistered > 0 || EventDetailData?.AttendeesLimit == 0;
            }
        }

        public string GuestsAllowedText => ResourceLoader.Instance.GetString("GuestsLimit").Value;
        public string AttendeesAllowedText => ResourceLoader.Instance.GetString("AttendeesLimit").Value;

        public ICommand ButtonAttendeesCommand { get; }

        public EventDetailDto EventDetailData
        {
            get { return _eventDetailData; }
            set
            {
                SetProperty(ref _eventDetailData, value);
            }
        }

        public ImageSource EventImage
        {
            get { return _eventImage; }
            set
            {
                SetProperty(ref _eventImage, value);
            }
        }

        public bool IsUpcomingEvent
        {
            get { return _isUpcomingEvent; }
            set
            {
                SetProperty(ref _isUpcomingEvent, value);
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                SetProperty(ref _isBusy, value);
            }
        }

        public bool IsAdviceVisible
        {
            get { return _isAdviceVisible; }
            set
            {
                SetProperty(ref _isAdviceVisible, value);
            }
        }

        public bool IsButtonEnabled
        {
            get { return _isButtonEnabled; }
            set
            {
                SetProperty(ref _isButtonEnabled, value);
            }
        }

        public bool IsEventImage
        {
            get { return _isEventImage; }
            set
            {
                SetProperty(ref _isEventImage, value);
            }
        }

        public string AdviceMessage
        {
            get { return _adviceMessage; }
            set
            {
                SetProperty(ref _adviceMessage, value);
            }
        }

        public string ButtonAttendees
        {
            get { return _buttonAttendees; }
            set
            {
                SetProperty(ref _buttonAttendees, value);
            }
        }

        public List<GuestInitial> AttendeesInitials
        {
            get { return _attendeesInitials; }
            set
            {
                SetProperty(ref _attendeesInitials, value);
            }
        }

        /// <summary>
        /// Depends on EventDetailData but is not raised by its setter; UpdateData raises it after a
        /// load.
        /// </summary>
        public override string PageTitle
        {
            get { return EventDetailData?.Name ?? string.Empty; }
        }

        public override string LeftIcon
        {
            get { return Images.BlueLeftArrow18; }
        }

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        async Task HandleButtonAttendeesCommand()
        {
            // The command has no CanExecute, so this check is the only thing that ignores taps
            // while the button is disabled.
            if (IsButtonEnabled)
            {
                // Resolves the attend view model from the container, passing the event id as a
                // parameter.
                var attendPage = PageResolver.ResolvePage<AttendViewModel>(DIContainer.Instance.Resolve<AttendViewModel>(EventDetailData?.Id.ToDIParameter()));
                await NavPage.PushPageAsync(attendPage);
            }
        }

        async Task GetEventData(Guid eventId)
        {
            if (_debounceProtector) { return; }
            _debounceProtector = true;
            IsBusy = true;
            IsAdviceVisible = false;
            // Starts enabled only for upcoming events. It may be disabled further down when the
            // event is full.
            IsButtonEnabled = IsUpcomingEvent;

            var eventData = await _eventsService.GetEventDetailAsync(eventId);
            if (eventData == null)
            {
				// On a missing event, shows an error and leaves the page. The flag is reset so a
				// later appearance can retry.
				await ToastProvider.ShowErrorToastAsync(LocalizedString("BadEventData"));
				await NavPage.PopPageAsync();

				_debounceProtector = false;
                return;
            }

            // Normalises a missing limit to 0, which the display properties treat as unlimited.
            if (eventData.AttendeesLimit == null)
            {
                eventData.AttendeesLimit = 0;
            }

            EventDetailData = eventData;

            var hasGuests = EventDetailData.EventGuests?.Any() ?? false;

            // For upcoming events, the label is the edit text if the user already attends or has
            // guests, otherwise the attend text. Past events always get the past-events label.
            ButtonAttendees = IsUpcomingEvent ? (EventDetailData.IsParticipating || hasGuests) ? ResourceLoader.Instance.GetString("EditAttendees").Value : ResourceLoader.Instance.GetString("Attend").Value : ResourceLoader.Instance.GetString("PastEevents").Value;

            // The user has registered guests but is not attending themselves.
            if (!EventDetailData.IsParticipating && hasGuests && IsUpcomingEvent)
            {
                IsAdviceVisible = true;
                AdviceMessage = ResourceLoader.Instance.GetString("YouAreNotAttending").Value;
            }

            // The user has no stake in the event and it is full, so they cannot join. Example:
            // limit 10 with 10 registered disables the button.
            if (!EventDetailData.IsParticipating && !hasGuests && IsUpcomingEvent && !IsAdmissionOpen)
            {
                IsAdviceVisible = true;
                AdviceMessage = ResourceLoader.Instance.GetString("YouCannotApply").Value;
                IsButtonEnabled = false;
            }

            if (string.IsNullOrWhiteSpace(EventDetailData.EventImage))
            {
                IsEventImage = false;
            }
			else
			{
                EventImage = _eventsService.GetEventImage(EventDetailData.EventImage);
                IsEventImage = true;
            }
            
            // Must come after EventDetailData is set, because the computed strings read from it.
            UpdateData();
            IsBusy = false;
            _debounceProtector = false;
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();
            // The order matters: the initials list reads EventDetailData, which GetEventData
            // fills.
            await GetEventData(_eventId);
            await GetAttendeesInitialsList();

        }

        async Task GetAttendeesInitialsList()
        {
            // Leaves AttendeesInitials unchanged when there is no data or the guest list is null.
            if(EventDetailData?.EventGuests == null) { return; }

            var attendeesBadgeList = EventDetailData.EventGuests.Select(eventGuest => new GuestInitial(eventGuest)).ToList();

            // The current user's badge is appended after all guest badges.
            if (EventDetailData.IsParticipating)
            {
                var myInfo = await GetUserInitialsAsync();
                attendeesBadgeList.Add(myInfo);
            }

            AttendeesInitials = attendeesBadgeList;
        }

        /// <summary>
        /// Builds the current user's badge from the first letter of each name, plus a photo URI
        /// when the service returns a non-empty photo id. On any exception, it shows the PIN entry
        /// page and returns null.
        /// </summary>
        public async Task<GuestInitial> GetUserInitialsAsync()
        {
            var myInfo = new GuestInitial();

            try
            {
                var userInfo = _userContext.GetUserInfo();
                myInfo.Initials = userInfo?.FirstName.Substring(0, 1) + userInfo?.LastName.Substring(0, 1);

                var photoId = await _userService.GetProfilePhotoIdAsync();

                // A null id or Guid.Empty both mean there is no photo.
                if ((photoId != null && photoId != Guid.Empty))
                {
                    var userProfilePhotoUriString = _userService.GetTenantUserPhotoUrl(photoId.Value);

                    var userProfilePhotoUri = new Uri(userProfilePhotoUriString);

                    myInfo.ProfilePhotoUri = userProfilePhotoUri;
                    myInfo.HasProfilePic = true;

                }
                else
                {
                    myInfo.HasProfilePic = false;
                }
            }
            catch (Exception)
            {
                (Xamarin.Forms.Application.Current as App).ShowEnterPinPage();
                return null;
            }

            return myInfo;
        }

        /// <summary>
        /// Raises a change notice for each property computed from EventDetailData, since replacing
        /// the data object alone only notifies EventDetailData itself.
        /// </summary>
        void UpdateData()
        {
            RaisePropertyChanged(nameof(PageTitle));
            RaisePropertyChanged(nameof(Occupancy));
            RaisePropertyChanged(nameof(EventDate));
            RaisePropertyChanged(nameof(EventLocation));
            RaisePropertyChanged(nameof(EventDescription));
            RaisePropertyChanged(nameof(GuestsAllowed));
            RaisePropertyChanged(nameof(AttendeesAllowed));
            RaisePropertyChanged(nameof(IsAdmissionOpen));
        }
    }
}
