/*
 * Chat-history item that marks a date separator, built from the supplied history item.
 */
using Zensano.Data;
namespace Zensano.Tenant
{
    public class BindableChatDateSeparator : BindableChatHistoryItem
    {
        public BindableChatDateSeparator(IChatHistoryItem chatHistoryItem) : base(chatHistoryItem)
        {
        }
    }
}
