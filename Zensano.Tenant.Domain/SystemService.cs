/*
 * Calls tenant system endpoints under one route through the injected HTTP service.
 * GetResidentAppHeader sends a request and discards its result. GetV1DataAsync sends encoded
 * system info in the path and returns the response passed through FromBase62. An empty or missing
 * response shows a generic error toast and yields an empty string instead of null.
 */
using Zensano.Data;
using Zensano.Tenant.Domain.Services;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain
{
    public class SystemService : BaseCommunicationService, ISystemService
    {
        private readonly IHttpService _httpService;
        private readonly IToastProvider _toastProvider;

        private readonly string _mainRoute = "mobile/tenant-app/system";

        public SystemService(IHttpService httpService, IToastProvider toastProvider)
        {
            this._httpService = httpService;
            this._toastProvider = toastProvider;
        }

        public async Task GetResidentAppHeader()
        {
            var url = CompileUrl("update-app-header");
            // Only the request itself matters here; the deserialized value is discarded.
            _ = await _httpService.GetAsync<Task>(url, HttpStatusCode.OK, true);
        }

        public async Task<string> GetV1DataAsync()
        {
            // The encoded system info becomes the path segment after v1.
            var url = CompileUrl($"v1/{SystemInfo.GetEncodedInfo()}");
            var restResult = await _httpService.GetAsync<string>(url, HttpStatusCode.OK, true);
            var apiResultString = GetResponseData<string>(restResult);

            // A failed call and an empty body are treated alike, because GetResponseData yields
            // nothing usable for either.
            if(string.IsNullOrEmpty(apiResultString))
            {
                await _toastProvider.ShowGenericErrorToastAsync(true, ToastPosition.Bottom);
                return string.Empty;
            }

            return apiResultString.FromBase62();
        }

        #region Private Methods

        private string CompileUrl(string relativeUrl)
        {
            if (!string.IsNullOrEmpty(relativeUrl))
            {
                return $"{_mainRoute}/{relativeUrl}";
            }

            return $"{_mainRoute}";
        }

        #endregion Private Methods

    }
}
