/*
 * Contract for a live connection that raises events for chat messages, send results and
 * notifications, and parameterless events for each connection state change.
 */
using Zensano.Data;
using System;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain
{
    public interface IBroadcastService
    {
        bool IsConnected { get; }

        event Action<TenantChatMessageSentResult> OnMessageSent;
        event Action<TenantChatPushNotificationMessage> OnNewMessage;
        event Action<TenantNotificationPushNotificationMessage> OnNewNotification;

        event Action OnConnected;
        event Action OnConnecting;
        event Action OnConnectError;
        event Action OnDisconnected;
        event Action OnError;
        event Action OnReconnecting;

        void ClearConnection();
        Task Connect();
        Task Disconnect();
        /// <summary>
        /// Reports setup success as a bool instead of throwing.
        /// </summary>
        bool TryInitialize();
    }
}
