/*
 * Declares contracts for maintenance tickets, documents, leases, notifications and push
 * notification counts. Binary content comes back as byte arrays. GetDocumentUrl and
 * GetAttachmentUrl build URLs with optional height and width for callers that load the file
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zensano.Data;

namespace Zensano.Tenant.Domain
{
    public interface ITicketService
    {
        Task<IEnumerable<BaseLookup>> FindPreferredAppointmentsAsync();

        Task<FindTicketResponse> FindTicketAsync(FindTicketModel model);

        Task<IEnumerable<BaseLookup>> FindUnitsAsync();

        Task<TicketDetails> GetTicketDetails(Guid ticketId);

        Task<IEnumerable<TicketLogDto>> GetTicketLogs(Guid ticketId);

        Task<IEnumerable<Ticket>> GetTickets();

        Task MarkTicketAsRead(Guid ticketId);

        /// <summary>
        /// Photos go as FileParameter items, the same type that IHttpService's PostAsync takes as
        /// files.
        /// </summary>
        Task<MaintenanceRequestResult> PostTicketAsync(MainteananceRequest model, IEnumerable<FileParameter> photos);
    }

    public interface IDocumentsService
    {
        Task<byte[]> DownloadDocumentAsync(Guid documentId);

        Task<List<DocumentGroup>> FindDocumentGroupAsync();

        string GetDocumentUrl(Guid id, int? height = null, int? width = null);
    }

    public interface ILeaseService
    {
        Task<IEnumerable<Lease>> GetLeaseAsync();

        Task<Lease> GetLeaseDetail(string externalLeaseId);

        Task<byte[]> GetLeaseDocumentAsync(Guid id);

        Task<IEnumerable<LeaseDocument>> GetLeaseDocumentsAsync(string externalLeaseId);

        Task MarkDocumentAsSeen(Guid id);
    }

    public interface INotificationService
    {
        Task<byte[]> DownloadAttachmentAsync(Guid attachmentId, int? height = null, int? width = null);

        /// <summary>
        /// Returns the same BaseResponse&lt;IChatHistoryItem&gt; shape as
        /// IChatService.GetChatHistory.
        /// </summary>
        Task<BaseResponse<IChatHistoryItem>> FindNotificationChatMessagesAsync(int pageNumber, int pageSize);

        string GetAttachmentUrl(Guid attachmentId, int? height = null, int? width = null);
    }

    public interface IPushNotificationService
    {
        Task<bool> GetEventReminderStatus();

        /// <summary>
        /// propertyId is a string that defaults to empty, not a Guid.
        /// </summary>
        Task<PushNotificationCountDto> GetPushNotificationCountAsync(bool seen, string propertyId = "");

        Task<bool> MarkPushNotificationAsSeenAsync(string typeIds);

        Task<bool> ToggleEventReminderAsync(bool eventReminderIsToggled);
    }
}
