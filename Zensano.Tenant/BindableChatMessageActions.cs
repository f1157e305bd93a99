/*
 * Holds two asynchronous callbacks that chat message items can call: one to confirm an action with
 * a flag, one to retry sending by id.
 */
using System;
using System.Threading.Tasks;

namespace Zensano.Tenant
{
    public class BindableChatMessageActions
    {
        public readonly Func<bool, Task> ConfirmActionAsync;

        public readonly Func<Guid, Task> RetrySendMessageAsync;

        public BindableChatMessageActions(Func<bool, Task> confirmActionAsync, Func<Guid, Task> retrySendMessageAsync)
        {
            ConfirmActionAsync = confirmActionAsync;

            RetrySendMessageAsync = retrySendMessageAsync;
        }
    }
}
