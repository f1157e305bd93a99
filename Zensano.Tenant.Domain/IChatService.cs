/*
 * Declares the chat and moderation contracts that ChatService and ContentModeratorService
 * implement, plus the moderation result type.
 */
using System;
using System.Threading.Tasks;
using Zensano.Data;

namespace Zensano.Tenant.Domain
{
    public interface IChatService
    {
        Task<byte[]> DownloadChatPhotoAsync(Guid photoId);

        Task<BaseResponse<IChatHistoryItem>> GetChatHistory(int pageNumber, int pageSize);

        string GetChatPhotoUrl(Guid photoId);

        Task MarkAsReadAsync(Guid messageId);

        Task SendChatMessageAsync(SendChatMessageDto message, Guid internalId);
    }

    public interface IContentModeratorService
    {
        Task<ContentModeratorResult> ModerateTextAsync(string text);
    }

    public class ContentModeratorResult
    {
        public string Message { get; set; }

        public ContentModeratorResponseType ResponseType { get; set; }
    }

    public enum ContentModeratorResponseType
    {
        /// <summary>
        /// Success is 0, so a new ContentModeratorResult reads as Success until ResponseType is
        /// set.
        /// </summary>
        Success,
        Error
    }
}
