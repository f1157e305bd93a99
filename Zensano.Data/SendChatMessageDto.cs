/*
 * Carries a chat message sent for a tenant user at a property, with resolution and human-agent
 * flags and an optional ticket id.
 */
using System;

namespace Zensano.Data
{
    public class SendChatMessageDto
    {      
        public string Message { get; set; }        
        public Guid PropertyId { get; set; }        
        public Guid TenantUserId { get; set; }        
        public bool IsResolved { get; set; }        
        public string AdditionalInformation { get; set; }        
        public bool HumanInteractionRequired { get; set; }        
        /// <summary>
        /// TicketId and RequireHumanAgent are nullable, so each can be left without a value, while
        /// HumanInteractionRequired is always true or false.
        /// </summary>
        public Guid? TicketId { get; set; }        
        public bool? RequireHumanAgent { get; set; }
    }
}
