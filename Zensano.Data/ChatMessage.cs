/*
 * Builds chat history message items from ChatMessageDto. Both factories copy the DTO through
 * FromDto and then set the flags that tell the two kinds apart. Received messages get
 * IsIncomingMessage and IsInitialMessage. Sent ones get TaskIsSelected and SuppressTypingIndicator
 * and leave IsIncomingMessage false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zensano.Data
{
    /// <summary>
    /// A chat message as the chat history shows it: sent by the resident or received from the office or the bot.
    /// </summary>
    public class ChatMessage : IChatHistoryItem
    {
        public string AdditionalInformation { get; set; }

        public bool AskForHumanAgent { get; set; }

        public DateTime DateCreated { get; set; }

        public Guid Id { get; set; }

        public bool IsIncomingMessage { get; set; }

        public bool IsInitialMessage { get; set; }

        public string Message { get; set; }

        public List<byte[]> Photos { get; set; }

        public string SenderDisplayName { get; set; }

        public bool SuppressTypingIndicator { get; set; }

        public bool TaskIsSelected { get; set; }

        public IEnumerable<Guid> TenantChatFileEntryIds { get; set; }

        public Guid? TicketId { get; set; }

        public string TicketSubject { get; set; }

        /// <summary>
        /// A constant per class, so code holding an IChatHistoryItem can tell messages from date
        /// separators and notifications without a type test.
        /// </summary>
        public ChatItemType Type => ChatItemType.ChatMessage;

        public static ChatMessage CreateReceivedMessage(ChatMessageDto dto, List<byte[]> photos, bool isInitialMessage)
        {
            var message = FromDto(dto, photos);
            message.IsIncomingMessage = true;
            message.IsInitialMessage = isInitialMessage;
            return message;
        }

        public static ChatMessage CreateSentMessage(ChatMessageDto dto, List<byte[]> photos, bool taskIsSelected, bool suppressTypingIndicator)
        {
            var message = FromDto(dto, photos);
            message.TaskIsSelected = taskIsSelected;
            message.SuppressTypingIndicator = suppressTypingIndicator;
            return message;
        }

        /// <summary>
        /// A null photo list and an empty one both end up null, so "no photos" has one form. A null
        /// Ticket leaves TicketId and TicketSubject null. Null file entries leave
        /// TenantChatFileEntryIds null rather than empty.
        /// </summary>
        private static ChatMessage FromDto(ChatMessageDto dto, List<byte[]> photos)
        {
            return new ChatMessage
            {
                AdditionalInformation = dto.AdditionalInformation,
                AskForHumanAgent = dto.AskForHumanAgent,
                DateCreated = dto.DateCreated,
                Id = dto.Id,
                Message = dto.Message,
                Photos = photos?.Any() == true ? photos : null,
                SenderDisplayName = dto.SenderDisplayName,
                TenantChatFileEntryIds = dto.TenantChatFileEntries?.Select(file => file.Id).ToList(),
                TicketId = dto.Ticket?.Id,
                TicketSubject = dto.Ticket?.Subject
            };
        }
    }

    /// <summary>
    /// The payload of the hub's OnMessageSent call, which BroadcastService passes on unchanged.
    /// </summary>
    public class TenantChatMessageSentResult
    {
        public Guid InternalId { get; set; }

        public bool ShowTypingIndicator { get; set; }

        public bool Success { get; set; }
    }
}
