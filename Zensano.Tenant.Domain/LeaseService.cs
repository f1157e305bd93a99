/*
 * Fetches the current tenant's active leases, a lease's details and its documents from the tenant
 * mobile lease endpoints, and marks documents as read. List calls return the Item member of a
 * response wrapper. Query strings are built through IUrlQueryStringService.
 */
using Zensano.Data;
using Zensano.Data.Security;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain
{
    public class LeaseService : ILeaseService
    {
        /// <summary>
        /// Only MarkDocumentAsSeen builds its URL from this constant; the other methods write the
        /// same prefix out in full.
        /// </summary>
        const string route = "tenant/mobile/lease";
        private readonly IHttpService _httpService;
        private readonly IUrlQueryStringService _urlQueryStringService;
        private readonly IUserContext _userContext;

        public LeaseService(
            IHttpService httpService,
            IUrlQueryStringService urlQueryStringService,
            IUserContext userContext)
        {
            _httpService = httpService;
            _urlQueryStringService = urlQueryStringService;
            _userContext = userContext;
        }

        public async Task<IEnumerable<Lease>> GetLeaseAsync()
        {
            var url = "tenant/mobile/lease/active-leases";
            // Expects HTTP 200, and the lease list is taken from the wrapper's Item member.
            var result = await _httpService.GetAsync<LeaseListResponse>(url, HttpStatusCode.OK);
            return result.Data.Item;
        }

        public async Task<Lease> GetLeaseDetail(string externalLeaseId)
        {
            // The path carries the current user's id from the user context, followed by the
            // external lease id.
            var url = $"tenant/mobile/lease/active-lease/details/{_userContext.GetUserId()}/{externalLeaseId}";
            var result = await _httpService.GetAsync<Lease>(url, HttpStatusCode.OK);
            return result.Data;
        }

        public async Task<byte[]> GetLeaseDocumentAsync(System.Guid id)
        {
            var baseUrl = "tenant/mobile/lease/lease-document";
            var queryStrings = new Dictionary<string, string>
            {
                { "id" , $"{id}" }
            };
            // The id is sent as the "id" query parameter in the default Guid format, and the reply
            // is read as raw bytes.
            var url = _urlQueryStringService.GetUrlWithCustomParams(baseUrl, queryStrings);
            var result = await _httpService.GetByteArray(url, HttpStatusCode.OK);
            return result.Data;
        }

        public async Task<IEnumerable<LeaseDocument>> GetLeaseDocumentsAsync(string externalLeaseId)
        {
            var baseUrl = "tenant/mobile/lease/active-documents";
            var queryStrings = new Dictionary<string, string>
            {
                { "externalLeaseId" , externalLeaseId }
            };
            // Documents are filtered by the external lease id, sent as a query parameter.
            var url = _urlQueryStringService.GetUrlWithCustomParams(baseUrl, queryStrings);
            var result = await _httpService.GetAsync<LeaseDocumentListResponse>(url, HttpStatusCode.OK);
            return result.Data.Item;
        }

        public async Task MarkDocumentAsSeen(System.Guid id)
        {
            var url = $"{route}/mark-as-read/{id}";
            // Sends a PUT with no body and discards the result.
            await _httpService.PutAsync(url, null);
        }
    }
}
