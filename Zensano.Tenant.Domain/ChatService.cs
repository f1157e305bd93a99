/*
 * Wraps the tenant app's chat and text moderation endpoints over IHttpService. ChatService builds
 * every path from one route constant. It turns a page of message DTOs into a date-ordered list of
 * chat items with day separators. Its photo, read-mark and send calls go straight to the HTTP
 * service. ContentModeratorService posts text to its own route and turns a failed or empty reply
 * into an Error result instead of null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Zensano.Data;
using Zensano.Data.Domain;

namespace Zensano.Tenant.Domain
{
    /// <summary>
    /// The resident's chat with the property office: history, sending, read marks and the photos of messages.
    /// Replies arrive through <see cref="IBroadcastService"/>.
    /// </summary>
    public class ChatService : IChatService
    {
        /// <summary>
        /// Relative base of every chat path: the HTTP calls get it with no host, while
        /// GetChatPhotoUrl prefixes ApplicationSettings.ApiUrl itself.
        /// </summary>
        private const string route = "mobile/tenant-app/chat";

        private readonly IHttpService _httpService;
        private readonly IUrlQueryStringService _urlQueryStringService;

        public ChatService(IHttpService httpService, IUrlQueryStringService urlQueryStringService)
        {
            _httpService = httpService;
            _urlQueryStringService = urlQueryStringService;
        }

        public async Task<byte[]> DownloadChatPhotoAsync(Guid photoId)
        {
            var result = await _httpService.GetByteArray($"{route}/photo/{photoId}", HttpStatusCode.OK);
            // A failed request yields null rather than an empty array, so callers must check for
            // null.
            return result.IsSuccessful ? result.Data : null;
        }

        /// <summary>
        /// One page of the history, newest page first, its items oldest first, with a day separator before the first message of each day.
        /// </summary>
        public async Task<BaseResponse<IChatHistoryItem>> GetChatHistory(int pageNumber, int pageSize)
        {
            // The page number fills both the page and pageNumber parameters, and the size fills
            // both rpp and pageSize. The base url is empty, so route is followed directly by
            // whatever this returns.
            var url = _urlQueryStringService.GetUrlWithCustomParams(string.Empty, pageNumber, pageNumber, pageSize, pageSize);
            var restResult = await _httpService.GetAsync<FindChatResponse>($"{route}{url}", HttpStatusCode.OK);
            var chatItems = new List<IChatHistoryItem>();
            // Day of the last separator added; it starts as null so the first message of the page
            // always gets a separator.
            DateTime? day = null;

            // A failed request, a null body or a null list all give an empty loop and so an empty
            // Item. Sorting ascending by DateCreated lets one pass insert the separators. For
            // messages at 9:00 and 17:00 on one day and 8:00 the next, the list becomes separator,
            // message, message, separator, message.
            foreach (var message in restResult.IsSuccessful ? restResult.Data?.Item?.OrderBy(item => item.DateCreated) ?? Enumerable.Empty<ChatMessageDto>() : Enumerable.Empty<ChatMessageDto>())
            {
                if (day != message.DateCreated.Date)
                {
                    day = message.DateCreated.Date;
                    chatItems.Add(new ChatDateSeparatorItem(day.Value));
                }

                // Messages flagged as sent by the system become received items and all others sent
                // items, with the third argument true when the DTO carries a ticket.
                chatItems.Add(message.IsSentBySystem
                    ? ChatMessage.CreateReceivedMessage(message, null, false)
                    : ChatMessage.CreateSentMessage(message, null, message.Ticket != null, false));
            }

            // Page and size echo the arguments. TotalRecords falls back to 0 on failure or a null
            // body. Item also holds the separators, so its count can exceed the number of
            // messages.
            return new BaseResponse<IChatHistoryItem>
            {
                Page = pageNumber,
                RecordsPerPage = pageSize,
                Item = chatItems,
                TotalRecords = restResult.IsSuccessful ? restResult.Data?.TotalRecords ?? 0 : 0
            };
        }

        public string GetChatPhotoUrl(Guid photoId)
        {
            // Same photo path as DownloadChatPhotoAsync, but as an absolute URL. The route is
            // appended to ApiUrl directly, with no separator inserted.
            return $"{ApplicationSettings.ApiUrl}{route}/photo/{photoId}";
        }

        public async Task MarkAsReadAsync(Guid messageId)
        {
            // The RestResult is not inspected, so this task gives the caller no success flag.
            await _httpService.PutAsync($"{route}/mark-as-read/{messageId}");
        }

        public async Task SendChatMessageAsync(SendChatMessageDto message, Guid internalId)
        {
            // internalId goes in the query string and the DTO as the JSON body. As with
            // MarkAsReadAsync, the result is not returned.
            await _httpService.PostAsync($"{route}/message?internalId={internalId}", message);
        }
    }

    /// <summary>
    /// Checks a chat message's text with the backend's moderation before it is sent.
    /// </summary>
    public class ContentModeratorService : IContentModeratorService
    {
        private const string route = "mobile/tenant-app/content-moderation";

        private readonly IHttpService _httpService;

        public ContentModeratorService(IHttpService httpService)
        {
            _httpService = httpService;
        }

        public async Task<ContentModeratorResult> ModerateTextAsync(string text)
        {
            // The text is sent wrapped in an anonymous object with a single Text property.
            var restResult = await _httpService.PostAsync<ContentModeratorResult>(route, new { Text = text });

            // On a failed call or an empty body, the result is Error and carries the original text
            // as its Message.
            return restResult.IsSuccessful && restResult.Data != null
                ? restResult.Data
                : new ContentModeratorResult { ResponseType = ContentModeratorResponseType.Error, Message = text };
        }
    }
}
