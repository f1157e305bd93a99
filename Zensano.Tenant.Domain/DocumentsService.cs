/*
 * Wraps the tenant-app document endpoints. It can download a document's bytes, fetch one page of
 * documents grouped by tenant document type, and build stream URLs for display. Requests go
 * through the injected HTTP service, and payloads are unwrapped by the inherited GetResponseData.
 * Query strings are built by the URL query-string service. GetDocumentUrl makes no request and
 * prefixes the configured API base URL itself.
 */
using Zensano.Data;
using Zensano.Tenant.Domain.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain
{
    public class DocumentsService : BaseCommunicationService, IDocumentsService
    {
        private readonly IHttpService _httpService;
        private readonly IUrlQueryStringService _urlQueryStringService;

        private const string _routeDocument = "mobile/tenant-app/document";

        public DocumentsService(IHttpService httpService, IUrlQueryStringService urlQueryStringService)
        {
            _httpService = httpService;
            _urlQueryStringService = urlQueryStringService;
        }

        /// <summary>
        /// Requests the stream route for the given id, expecting 200 OK, and returns the unwrapped
        /// bytes.
        /// </summary>
        public async Task<byte[]> DownloadDocumentAsync(Guid documentId)
        {
            var urlPath = $"{_routeDocument}/stream/{documentId}";
            var response = await _httpService.GetByteArray(urlPath, HttpStatusCode.OK);

            return GetResponseData<byte[]>(response);
        }

        public async Task<List<DocumentGroup>> FindDocumentGroupAsync()
        {
            var resource = new FindDocumentModel();

            // Paging comes from a fresh FindDocumentModel's defaults, so only that one page is
            // fetched and grouped.
            var url = _urlQueryStringService.GetUrlWithCustomParams("mobile/tenant-app/document/", pageNumber: resource.PageNumber, pageSize: resource.PageSize);

            var restResult = await _httpService.GetAsync<FindDocumentResponse>(url, HttpStatusCode.OK);

            var result = GetResponseData(restResult);

            // A null result, or a null or empty item list, yields an empty list instead of null,
            // so callers can bind the result directly.
            if (result == null || result.Item?.Any() != true)
            {
                return new List<DocumentGroup>();
            }

            // For example, items typed A, B, A give two groups in order of first appearance: A
            // with two documents, then B with one.
            return result.Item.GroupBy(document => document.TenantDocumentType)
                .Select(docGroup => new DocumentGroup(docGroup)).ToList();
        }

        public string GetDocumentUrl(Guid id, int? height = null, int? width = null)
        {
            var urlPart = $"stream/{id}";

            // Size parameters are added only when both are given; a height or width alone is
            // ignored.
            if (height.HasValue && width.HasValue)
            {
                urlPart = _urlQueryStringService.GetUrlWithCustomParams(urlPart, new Dictionary<string, string>
                {
                    { "height", height.Value.ToString() },
                    { "width", width.Value.ToString() }
                });
            }

            // The stream part, with any height and width query values, is appended after the API
            // base URL and the document route.
            var result = $"{ApplicationSettings.ApiUrl}mobile/tenant-app/document/{urlPart}";

            return result;
        }
    }
}
