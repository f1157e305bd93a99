/*
 * Defines what every chat history entry offers and the notification entry type.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    /// <summary>
    /// Implemented by ChatMessage, ChatDateSeparatorItem and NotificationMessage, so one list can
    /// hold all three. DateCreated gives each entry's time, and Type says which kind it is.
    /// </summary>
    public interface IChatHistoryItem
    {
        DateTime DateCreated { get; }

        ChatItemType Type { get; }
    }

    /// <summary>
    /// One value per implementing class, each returned as a constant by that class.
    /// </summary>
    public enum ChatItemType
    {
        ChatMessage,
        ChatDateSeparator,
        ChatTenantNotification
    }

    public class NotificationMessage : IChatHistoryItem
    {
        public List<NotificationAttachment> Attachments { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateUpdated { get; set; }

        public Guid Id { get; set; }

        public string Message { get; set; }

        public string Subject { get; set; }

        public ChatItemType Type => ChatItemType.ChatTenantNotification;
    }

    public class NotificationAttachment
    {
        public string FileExtension { get; set; }

        public string FileName { get; set; }

        public Guid Id { get; set; }
    }
}
