/*
 * Describes chat messages returned by a chat lookup. Each ChatMessageDto can link to a
 * ChatTicketDto and to ChatFileEntryDto file entries. FindChatResponse fixes BaseResponse to
 * ChatMessageDto without adding members.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class ChatFileEntryDto
    {
        public DateTime DateCreated { get; set; }        
        public Guid Id { get; set; }        
        /// <summary>
        /// MediaVaultEntryId is a Guid separate from the entry's own Id.
        /// </summary>
        public Guid MediaVaultEntryId { get; set; }        
        public string Name { get; set; }
    }

    public class ChatMessageDto
    {        
        public string AdditionalInformation { get; set; }        
        public bool AskForHumanAgent { get; set; }        
        public DateTime DateCreated { get; set; }        
        public Guid Id { get; set; }        
        public bool IsSentBySystem { get; set; }        
        public string Message { get; set; }        
        public IEnumerable<ChatFileEntryDto> TenantChatFileEntries { get; set; }        
        /// <summary>
        /// Ticket is a reference and can be null. A ticket has both a Guid Id and a separate int
        /// TicketNumber.
        /// </summary>
        public ChatTicketDto Ticket { get; set; }        
        public string SenderDisplayName { get; set; }
    }

    public class ChatTicketDto
    {
        public DateTime DateCreated { get; set; }        
        public Guid Id { get; set; }        
        public string Subject { get; set; }        
        public int TicketNumber { get; set; }
    }

    public class FindChatResponse : BaseResponse<ChatMessageDto>
    {
    }
}
