/*
 * Reads and updates push notification state under the push-notification API subpath: seen or
 * unseen counts, marking notification types as seen, and the event reminder setting. Paths are
 * built by CompileApiPath, except in ToggleEventReminderAsync, which formats its path directly
 * with the same subpath. The current property is read from the injected user context at call time.
 */
using Zensano.Data;
using Zensano.Data.Security;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain
{
    public class PushNotificationService : IPushNotificationService
    {
        private readonly string ApiSubPath = "mobile/tenant-app/push-notification";
        private readonly IHttpService _httpService;
        private readonly IUrlQueryStringService _urlQueryStringService;
        private readonly IUserContext _userContext;

        public PushNotificationService(IHttpService httpService, IUrlQueryStringService urlQueryStringService, IUserContext userContext)
        {
            _httpService = httpService;
            _urlQueryStringService = urlQueryStringService;
            _userContext = userContext;
        }

        public async Task<PushNotificationCountDto> GetPushNotificationCountAsync(bool seen, string propertyId = "")
        {
            // The seen flag is written with bool.ToString, so the query carries True or False.
            // propertyId is added only when non-empty; otherwise the count is requested without a
            // property filter.
            var customParams = new Dictionary<string, string>
            {
                { "seen", seen.ToString() }
            };

            if (!string.IsNullOrEmpty(propertyId))
                customParams.Add("propertyId", propertyId);

            var url = _urlQueryStringService.GetUrlWithCustomParams("count", customParams);

            var restResult = await _httpService.GetAsync<PushNotificationCountDto>(CompileApiPath(url), HttpStatusCode.OK);

            return restResult.IsSuccessful ? restResult.Data : null;
        }

        public async Task<bool> MarkPushNotificationAsSeenAsync(string typeIds)
        {
            // The body pairs the caller's type ids string with the property id read from the user
            // context when the call is made.
            var updateObject = new
            {
                TypeIds = typeIds,
                PropertyId = _userContext.GetCurrentPropertyId()
            };
            var restResult = await _httpService.PutAsync(CompileApiPath("mark-as-seen"), updateObject);
            return restResult.IsSuccessful;
        }

        public async Task<bool> ToggleEventReminderAsync(bool eventReminderIsToggled)
        {
            // The flag travels in the path rather than the body, for example
            // toggle-event-reminder/True.
            var url = $"{ApiSubPath}/toggle-event-reminder/{eventReminderIsToggled}";
            var restResult = await _httpService.PutAsync(url);
            // Success here means exactly status 200, not the IsSuccessful flag used by the other
            // calls.
            return restResult.Code == HttpStatusCode.OK;
        }

        public async Task<bool> GetEventReminderStatus()
        {
            var url = CompileApiPath("event-reminder-status");

            var restResult = await _httpService.GetAsync<bool>(url, HttpStatusCode.OK);

            return restResult.Data;
        }

        private string CompileApiPath(string relativeUrl)
        {
            if (!string.IsNullOrEmpty(relativeUrl))
            {
                return $"{ApiSubPath}/{relativeUrl}";
            }

            return $"{ApiSubPath}";
        }
    }
}
