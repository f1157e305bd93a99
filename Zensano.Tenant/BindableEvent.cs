using System;
using Zensano.Data;
using Zensano.Tenant.Domain;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BindableEvent : BaseViewModel
    {
        public BindableEvent(EventDetailDto eventData, IEventService eventsService)
        {
            // A null attendee limit is written back into the passed DTO as 0, so null and 0 both
            // mean unlimited and later code sees 0, not null.
            bool hasNoAttendeeLimit = eventData.AttendeesLimit == null
                ? (eventData.AttendeesLimit = 0) == 0
                : eventData.AttendeesLimit == 0;

            string attendeesLimit = hasNoAttendeeLimit
                ? "∞"
                : $"{eventData.AttendeesLimit}";

            // Int32.MaxValue as the unlimited cap keeps the remaining-seat count positive, so
            // unlimited events always show admission open.
            int limit = hasNoAttendeeLimit
                ? Int32.MaxValue
                : (int) eventData.AttendeesLimit;

            // For example, 5 registered with a limit of 20 gives "5/20", and with no limit gives
            // "5/∞".
            Occupancy = $"{eventData.AttendeesRegistered}/{attendeesLimit}";

            EventId = eventData.Id;

            IsAgeLimit = eventData.MinimumAge == null
                ? false
                : eventData.MinimumAge > 0;

            AgeLimit = eventData.MinimumAge == null
                ? 0
                : (int) eventData.MinimumAge == 0
                    ? 0
                    : (int) eventData.MinimumAge;

            // With a limit of 20 and 20 registered, this is 0 and admission is closed; if the
            // subtraction yields null, admission is also closed.
            int? attendeesLeft = limit - eventData.AttendeesRegistered;

            IsAdmissionOpen = attendeesLeft == null
                ? false
                : attendeesLeft > 0;

            // A null guest count means unlimited: guests are allowed and the text shows "∞". A
            // count of 0 disallows guests but still shows "0".
            IsGuestsAllowed = eventData.GuestsAllowed == null
                ? true
                : eventData.GuestsAllowed > 0;

            string guestsAllowed = eventData.GuestsAllowed == null
                ? "∞"
                : $"{eventData.GuestsAllowed}";

            GuestsAllowed = $"{guestsAllowed} {ResourceLoader.Instance.GetString("GuestsAllowed").Value}";

            EventLocation = $"{eventData.PropertyName} @ {eventData.EventLocation}";

            EventTitle = eventData.Name;

            // Start time is converted to device local time and formatted with the current
            // culture's short date and time patterns.
            EventDate = $"{eventData.StartDate.ToLocalTime().ToShortDateString()} @ {eventData.StartDate.ToLocalTime().ToShortTimeString()}";

            ImageSource thumbnail = eventsService.GetEventImage(eventData.Thumbnail);

            // The bot information icon is used when the service returns no image.
            Thumbnail = thumbnail == null ? Images.BotInformationIcon129Source : thumbnail;

            IsNewOrChangedEvent = eventData.ContainsChanges;
        }

        public bool IsNewOrChangedEvent { get; set; }
        public bool IsAgeLimit { get; set; }
        public int? AgeLimit { get; set; }

        public string EventDate { get; set; }

        public Guid EventId { get; set; }

        public string EventLocation { get; set; }

        public string EventTitle { get; set; }

        public string GuestsAllowed { get; set; }

        public bool IsAdmissionOpen { get; set; }

        public bool IsGuestsAllowed { get; set; }

        public string Occupancy { get; set; }

        public ImageSource Thumbnail { get; set; }
    }
}
