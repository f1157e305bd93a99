using System;

namespace Zensano.Data.Domain
{
    /// <summary>
    /// The day line between chat messages of different days.
    /// </summary>
    public class ChatDateSeparatorItem : IChatHistoryItem
    {
        /// <summary>
        /// Stores the date as given; any time of day is kept, not stripped.
        /// </summary>
        public ChatDateSeparatorItem(DateTime date)
        {
            DateCreated = date;
        }

        public DateTime DateCreated { get; }

        public ChatItemType Type => ChatItemType.ChatDateSeparator;
    }
}
