using Zensano.Data;
using Zensano.Data.Security;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain.Services
{
    /// <summary>
    /// Calls the ButterflyMX API directly with the session's bearer token, and the app's backend
    /// for routes and keychain records. The external routes come from GetAuthorizationUri.
    /// </summary>
    public class ButterflyMXService : IButterflyMXService
    {
        #region Private functions and declarations
        private Dictionary<string, string> GetAuthorizationHeaders()
        {
            // The session service is resolved through the factory on every call, so the token is
            // read fresh each time.
            var authToken = _getButterflyMXSessionService().GetBmxBearerToken();
            if (string.IsNullOrEmpty(authToken))
            {
                // With no token, the request goes out without an Authorization header instead of
                // failing here.
                return new Dictionary<string, string>();
            }
            return new Dictionary<string, string> { { "Authorization", $"Bearer {authToken}" } };
        }

        /// <summary>
        /// Both are set only by GetAuthorizationUri. Until then they are null and interpolate as
        /// empty, which gives relative routes such as "v3/me".
        /// </summary>
        private string _butterflyAccountRoute;
        private string _butterflyApiRoute;

        private string _apiRoute = "mobile/tenant-app/butterflymx";
        private readonly Func<IBmxSessionService> _getButterflyMXSessionService;
        private readonly IHttpService _httpService;

        #endregion

        public ButterflyMXService(IHttpService httpService, Func<IBmxSessionService> getButterflyMXSessionService)
        {
            _httpService = httpService;
            _getButterflyMXSessionService = getButterflyMXSessionService;
        }

        public void ClearSession()
        {
            // Only the account route is reset; the API route keeps its last value.
            _butterflyAccountRoute = string.Empty;
        }

        /// <summary>
        /// Post new one time keychain
        /// </summary>
        /// <param name="jsonKeychain">Keychain details</param>
        /// <returns>The result of keychain creation</returns>
        public async Task<ButterflyKeychainCreationResponse> CreateNewOneTimeKeychainAsync(string jsonKeychain)
        {
            // The API route is joined without a separator, so it has to end with "/". The account
            // route is joined with "/oauth/token" instead.
            var route = $"{_butterflyApiRoute}v3/keychains/one_time";
            var response = await _httpService.PostExternalApiAsync<ButterflyKeychainCreationResponse>(route, null, jsonKeychain, GetAuthorizationHeaders());

            return response.Data;
        }

        /// <summary>
        /// Post new recurring keychain
        /// </summary>
        /// <param name="jsonKeychain">Keychain details</param>
        /// <returns>The result of keychain creation</returns>
        public async Task<ButterflyKeychainCreationResponse> CreateNewRecurringKeychainAsync(string jsonKeychain)
        {
            var route = $"{_butterflyApiRoute}v3/keychains/recurring";
            var response = await _httpService.PostExternalApiAsync<ButterflyKeychainCreationResponse>(route, null, jsonKeychain, GetAuthorizationHeaders());

            return response.Data;
        }

        /// <summary>
        /// Delete an existing keychain
        /// </summary>
        /// <param name="keychainId">Keychain id</param>
        /// <returns>Success if the keychain was deleted, otherwise false</returns>
        public async Task<bool> DeleteKeychainAsync(string keychainId)
        {
            var route = $"{_butterflyApiRoute}v3/keychains/{keychainId}";
            var response = await _httpService.DeleteExternalApiAsync<object>(route, GetAuthorizationHeaders());

            // Only 204 No Content counts as deleted; any other status gives false.
            return response.Code == HttpStatusCode.NoContent;
        }

        /// <summary>
        /// Fetch the authentication url parameters and keep the account and api routes
        /// </summary>
        /// <returns>Authentication url parameters</returns>
        public async Task<ButterflyAuthenticationUrlParameters> GetAuthorizationUri()
        {
            var route = $"{_apiRoute}/authentication-url-parameters";
            var response = await _httpService.GetAsync<ButterflyAuthenticationUrlParameters>(route, HttpStatusCode.OK);

            // Throws if the response has no Data, leaving both routes unchanged.
            _butterflyAccountRoute = response.Data.AccountUrl;
            _butterflyApiRoute = response.Data.ApiUrl;

            return response.Data;
        }

        /// <summary>
        /// Fetch bearer token
        /// </summary>
        /// <param name="authenticationCode">Authentication code</param>
        /// <returns>Bearer token result</returns>
        public async Task<ButterflyBearerTokenInformation> GetBearerTokenAsync(string authenticationCode)
        {
            // Refreshes both routes and fetches the client credentials before every token request.
            var authorizationUriResponse = await GetAuthorizationUri();
            // grant_type is fixed to the authorization code flow; the code comes from the caller.
            var bearerRequestInfo = new ButterflyBearerRequestInfo
            {
                client_id = authorizationUriResponse.ClientId,
                client_secret = authorizationUriResponse.Secret,
                redirect_uri = authorizationUriResponse.ReturnUrl,
                code = authenticationCode,
                grant_type = "authorization_code"
            };

            var route = $"{_butterflyAccountRoute}/oauth/token";
            // Sent without authorization headers; the client id and secret travel in the body.
            var response = await _httpService.PostExternalApiAsync<ButterflyBearerTokenInformation>(route, bearerRequestInfo);

            return response.Data;
        }

        /// <summary>
        /// Get user information
        /// </summary>
        /// <returns>User information</returns>
        public async Task<ButterflyTenant> GetButterflyTenantInfo()
        {
            var route = $"{_butterflyApiRoute}v3/me";
            var response = await _httpService.GetExternalApiAsync<ButterflyTenant>(route, GetAuthorizationHeaders());

            return response.Data;
        }

        /// <summary>
        /// Get a list of your current devices
        /// </summary>
        /// <returns>The device list</returns>
        public async Task<List<ButterflyDevice>> GetDevices()
        {
            var route = $"{_butterflyApiRoute}v3/devices";
            var response = await _httpService.GetExternalApiAsync<ButterflyDevicesResponse>(route, GetAuthorizationHeaders());

            // Throws if the response has no Data.
            return response.Data.Data;
        }

        /// <summary>
        /// Get a list of the user's current tenancies and devices
        /// </summary>
        /// <returns>List of tenancies</returns>
        public async Task<ButterflyTenanciesDevicesInfo> GetUserTenanciesAndDevices()
        {
            // One call returns the user together with tenants, their devices and units.
            var route = $"{_butterflyApiRoute}v3/me?include=tenants,tenants.devices,tenants.unit";
            var response = await _httpService.GetExternalApiAsync<ButterflyTenanciesDevicesInfo>(route, GetAuthorizationHeaders());

            return response.Data;
        }

        /// <summary>
        /// Get details of a resident created keychain
        /// </summary>
        /// <returns>A list of user keychain details</returns>
        public async Task<List<KeychainUserDetails>> GetKeychainDetailsAsync(string keychainId)
        {
            // Goes to the backend, so it does not depend on the stored API route.
            var route = $"{_apiRoute}/keychain/{keychainId}";
            var response = await _httpService.GetAsync<List<KeychainUserDetails>>(route, HttpStatusCode.OK);

            return response.Data;
        }

        /// <summary>
        /// Get a list of the user's current keychains
        /// </summary>
        /// <returns>Currently created keychains</returns>
        public async Task<List<ButterflyKeychainData>> GetKeychainsAsync()
        {
            var route = $"{_butterflyApiRoute}v3/keychains";
            var response = await _httpService.GetExternalApiAsync<ButterflyKeychain>(route, GetAuthorizationHeaders());

            return response.Data.Data;
        }

        /// <summary>
        /// Open the door
        /// </summary>
        /// <returns>Success if door is open, otherwise false</returns>
        public async Task<bool> OpenTheDoor(string jsonObj)
        {
            var route = $"{_butterflyApiRoute}v3/me/open_door";
            var response = await _httpService.PostExternalApiAsync<ButterflyOpenDoorResponse>(route, null, jsonObj, GetAuthorizationHeaders());

            // True only when the response body carries Data; the status code is not checked.
            return response?.Data?.Data != null;
        }

        /// <summary>
        /// Post keychain details
        /// </summary>
        /// <param name="butterflyKeychainCreationResponse">Newly created keychain</param>
        /// <returns>Success if posted</returns>
        public async Task<bool> PostKeychainDetailsAsync(ButterflyKeychainCreationResponse butterflyKeychainCreationResponse)
        {
            var route = $"{_apiRoute}/keychain-details";
            // Sent as JSON and expects 200 OK.
            var response = await _httpService.PostAsync<bool>(route, butterflyKeychainCreationResponse, ContentType.Json, HttpStatusCode.OK);

            return response.Data;
        }

        /// <summary>
        /// Get Most recent button press and timestamp
        /// </summary>
        /// <returns>The most recent button pressed and its timestamp</returns>
        public async Task<ButterflyDoorRelease> GetButterflyDoorReleaseDataAsync()
        {
            var route = $"{_butterflyApiRoute}v3/me/door_releases";
            var response = await _httpService.GetExternalApiAsync<ButterflyDoorRelease>(route, GetAuthorizationHeaders());

            // A null response yields null here instead of throwing.
            return response?.Data;
        }
    }
}
