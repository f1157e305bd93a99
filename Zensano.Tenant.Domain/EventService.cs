/*
 * Reads and updates tenant events over the tenant-app event route. It covers one event's details,
 * a paged list for the current property filtered by event type, an update, and a check for whether
 * a new event exists. Each call goes through the injected HTTP service expecting 200 OK and is
 * unwrapped by the inherited GetResponseData. GetEventImage makes no request; it only turns a
 * relative link into an image source against the configured API URL.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Services;
using Xamarin.Forms;
using Zensano.Data;

namespace Zensano.Tenant.Domain
{
	public class EventService : BaseCommunicationService, IEventService
    {
        private static readonly string _eventRoute = $"mobile/tenant-app/event";

        private readonly IHttpService _httpService;
        private readonly ILookupPropertyService _lookupPropertyService;
        private readonly IUrlQueryStringService _urlQueryStringService;

        public EventService(IHttpService httpService, ILookupPropertyService lookupPropertyService, IUrlQueryStringService urlQueryStringService)
        {
            _httpService = httpService;
            _lookupPropertyService = lookupPropertyService;
            _urlQueryStringService = urlQueryStringService;
        }

        public async Task<EventDetailDto> GetEventDetailAsync(Guid id)
        {
            var eventResult = await _httpService.GetAsync<EventDetailDto>($"{_eventRoute}/details/{id}", HttpStatusCode.OK);

            return GetResponseData(eventResult);
        }

        public async Task<Dataset<EventDetailDto>> GetEventsListAsync(EventType eventType, int pageNumber, int pageSize)
        {
            // A current property must already be selected before listing events, since its Id is
            // read directly and becomes a path segment.
            var currentPropertyId = _lookupPropertyService.GetCurrentProperty().Id;

            // The event type enum is written into the path by its name, after the property id, and
            // paging goes into the query string.
            var url = _urlQueryStringService.GetUrlWithCustomParams($"{_eventRoute}/{currentPropertyId}/{eventType}", pageNumber: pageNumber, pageSize: pageSize);

            var eventsResult = await _httpService.GetAsync<Dataset<EventDetailDto>>(url, HttpStatusCode.OK);
            // Falls back to an empty dataset so callers of this method never receive null.
            return GetResponseData(eventsResult) ?? new Dataset<EventDetailDto>();
        }

        public async Task<bool> UpdateEventAsync(EventDetailDto eventDetail)
        {
            var urlPath = $"{_eventRoute}/update";

            // The whole event DTO is sent as the JSON body, and the server's boolean answer is
            // returned.
            var response = await _httpService.PutAsync<bool>(urlPath, eventDetail, ContentType.Json, HttpStatusCode.OK);

            return GetResponseData(response);
        }

        public ImageSource GetEventImage(string link)
        {
            // Null, empty or whitespace links produce no image.
            if (string.IsNullOrWhiteSpace(link))
            {
                return null;
            }
            try
            {
                // The link is appended to the API base URL as-is, so it must be relative to that
                // URL; any failure building the Uri returns null instead of throwing.
                return ImageSource.FromUri(new Uri($"{ApplicationSettings.ApiUrl}{link}"));
            }
            catch
            {
                return null;
            }
        }

        public async Task<bool> NewEventExists()
        {
            var exists = await _httpService.GetAsync<bool>(
                $"{_eventRoute}/new-event-exists",
                HttpStatusCode.OK);

            return GetResponseData(exists);
        }
    }
}
