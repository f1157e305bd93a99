/*
 * Chooses which of four settable templates renders each chat history entry, based on the entry's
 * type and, for messages, whether the message is incoming.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class ChatHistoryTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DaySeparatorTemplate { get; set; }
        public DataTemplate NotificationTemplate { get; set; }
        public DataTemplate ReceivedMessageTemplate { get; set; }
        public DataTemplate SentMessageTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var viewModel = item as BindableChatHistoryItem;
            if (viewModel != null)
            {
                switch (viewModel.Type)
                {
                    case Data.ChatItemType.ChatDateSeparator:
                        return DaySeparatorTemplate;
                        
                    case Data.ChatItemType.ChatMessage:
                        // An entry marked as a message must be a BindableChatMessage, or this cast
                        // throws.
                        return ((BindableChatMessage)viewModel).IsIncomingMessage ? ReceivedMessageTemplate : SentMessageTemplate;

                    case Data.ChatItemType.ChatTenantNotification:
                        return NotificationTemplate;
                }
            }

            // Reached for null, for items that are not BindableChatHistoryItem, and for any type
            // value outside the three cases above.
            throw new System.InvalidOperationException("item not bound to any template");
        }
    }
}
