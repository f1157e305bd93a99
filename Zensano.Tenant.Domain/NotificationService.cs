/*
 * Fetches notification messages and attachments from the tenant notification API through the
 * injected HTTP service. Every request path goes through CompileUrl, which puts the relative part
 * under the shared notification route. GetAttachmentUrl also prefixes the configured API base URL,
 * so it returns an absolute address. DownloadAttachmentAsync reuses that absolute address, while
 * the message lookup passes only the route-relative path.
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
    public class NotificationService : INotificationService
    {
        private readonly IHttpService _httpService;
        private readonly IUrlQueryStringService _urlQueryStringService;
        private const string route = "tenant/mobile/notification";

        public NotificationService(IHttpService httpService, IUrlQueryStringService urlQueryStringService)
        {
            _httpService = httpService;
            _urlQueryStringService = urlQueryStringService;
        }

        #region Interface Methods

        public async Task<byte[]> DownloadAttachmentAsync(Guid attachmentId, int? height = null, int? width = null)
        {
            // Returns null instead of throwing when the request does not succeed, so callers must
            // treat null as a failed download.
            var result = await _httpService.GetByteArray(GetAttachmentUrl(attachmentId, height, width), HttpStatusCode.OK);
            return result.IsSuccessful ? result.Data : null;
        }

        public async Task<BaseResponse<IChatHistoryItem>> FindNotificationChatMessagesAsync(int pageNumber, int pageSize)
        {
            var url = _urlQueryStringService.GetUrlWithCustomParams(string.Empty, pageNumber, pageNumber, pageSize, pageSize);
            var restResult = await _httpService.GetAsync<FindNotificationMessageResponse>(CompileUrl(url), HttpStatusCode.OK);
            var chatItems = new List<IChatHistoryItem>();

            if (restResult.IsSuccessful)
            {
                // Items are sorted oldest first by DateCreated and copied into new
                // NotificationMessage objects exposed as IChatHistoryItem. A null Item list yields
                // null here, and the line below replaces it with an empty list.
                var resultItems = restResult.Data.Item?.OrderBy(item => item.DateCreated).Select<NotificationMessage, IChatHistoryItem>(item => new NotificationMessage()
                {
                    Id = item.Id,
                    DateCreated =  item.DateCreated,
                    DateUpdated = item.DateUpdated,
                    Subject = item.Subject,
                    Message = item.Message,
                    Attachments = item.Attachments,
                }).ToList();
                chatItems = resultItems ?? new List<IChatHistoryItem>();
            }

            // On failure the response still echoes the requested page and page size, with an empty
            // list and TotalRecords of zero, so callers get a well-formed page either way.
            return new BaseResponse<IChatHistoryItem>()
            {
                Page = pageNumber,
                RecordsPerPage = pageSize,
                Item = chatItems,
                TotalRecords = restResult.IsSuccessful ? restResult.Data.TotalRecords : 0
            };
        }

        public string GetAttachmentUrl(Guid attachmentId, int? height = null, int? width = null)
        {
            var urlPart = $"attachment/{attachmentId}";
            
            // Size parameters are added only when both are given; passing just one of them
            // requests the attachment with no size at all.
            if(height != null && width != null)
            {
                // For height 100 and width 200, the query-string service appends height=100 and
                // width=200 to attachment/{id}, and the result is then placed under the route.
                urlPart = _urlQueryStringService.GetUrlWithCustomParams(urlPart, new Dictionary<string, string>() { { "height", height.Value.ToString() } , { "width", width.Value.ToString() } });
            }
            
            return $"{ApplicationSettings.ApiUrl}{CompileUrl(urlPart)}";
        }

        #endregion Interface Methods

        #region Private Methods

        /// <summary>
        /// An empty or null part returns the bare route, so no trailing slash is produced.
        /// </summary>
        private string CompileUrl(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                return $"{route}/{url}";
            }
            return route;
        }

        #endregion Private Methods
    }
}
