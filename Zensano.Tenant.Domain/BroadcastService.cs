/*
 * Keeps one SignalR hub connection and turns its callbacks into plain events. TryInitialize builds
 * the connection only when the session has a token. Connect builds it if needed and starts it.
 * Disconnect stops it but keeps it for a later Connect, and ClearConnection drops it so the next
 * Connect builds a new one.
 */
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Threading.Tasks;
using Zensano.Data;
using Zensano.Data.Security;

namespace Zensano.Tenant.Domain
{
    /// <summary>
    /// The live connection to the backend's chat hub: confirmations of sent messages, office replies and notifications.
    /// </summary>
    public class BroadcastService : IBroadcastService
    {
        /// <summary>
        /// Appended to ApiUrl with no separator, so ApiUrl must end with a slash, as its default
        /// does.
        /// </summary>
        private const string hubRoute = "hubs/chat";

        private readonly IUserSessionService _userSessionService;
        private HubConnection _connection;

        public BroadcastService(IUserSessionService userSessionService)
        {
            _userSessionService = userSessionService;
        }

        public bool IsConnected => _connection?.State == HubConnectionState.Connected;

        public event Action<TenantChatMessageSentResult> OnMessageSent;
        public event Action<TenantChatPushNotificationMessage> OnNewMessage;
        public event Action<TenantNotificationPushNotificationMessage> OnNewNotification;

        public event Action OnConnected;
        public event Action OnConnecting;
        public event Action OnConnectError;
        public event Action OnDisconnected;
        public event Action OnError;
        public event Action OnReconnecting;

        /// <summary>
        /// The field is cleared first, so a later Connect builds a new connection. Disposal is
        /// started but not awaited, so a failure while disposing goes unobserved.
        /// </summary>
        public void ClearConnection()
        {
            var connection = _connection;
            _connection = null;
            _ = connection?.DisposeAsync();
        }

        /// <summary>
        /// Calling this while the connection is already started makes StartAsync throw, because the
        /// connection is not disconnected; that also ends in OnConnectError.
        /// </summary>
        public async Task Connect()
        {
            if (_connection == null && !TryInitialize())
            {
                OnConnectError?.Invoke();
                return;
            }

            try
            {
                OnConnecting?.Invoke();
                await _connection.StartAsync();
                OnConnected?.Invoke();
            }
            catch (Exception)
            {
                OnConnectError?.Invoke();
            }
        }

        /// <summary>
        /// The Closed handler then runs with no exception, so only OnDisconnected is raised.
        /// </summary>
        public async Task Disconnect()
        {
            if (_connection != null)
            {
                await _connection.StopAsync();
            }
        }

        public bool TryInitialize()
        {
            if (string.IsNullOrEmpty(_userSessionService.GetToken()))
            {
                return false;
            }

            try
            {
                // The token is read on every connect and reconnect, so a renewed session token is
                // used without rebuilding the connection. Automatic reconnect waits 0, 2, 10 and
                // 30 seconds between retries, then closes.
                var connection = new HubConnectionBuilder()
                    .WithUrl($"{ApplicationSettings.ApiUrl}{hubRoute}", options => options.AccessTokenProvider = () => Task.FromResult(_userSessionService.GetToken()))
                    .WithAutomaticReconnect()
                    .Build();

                // The hub method names are the event names, taken through nameof, so renaming an
                // event changes which server call it receives.
                connection.On<TenantChatMessageSentResult>(nameof(OnMessageSent), result => OnMessageSent?.Invoke(result));
                connection.On<TenantChatPushNotificationMessage>(nameof(OnNewMessage), message => OnNewMessage?.Invoke(message));
                connection.On<TenantNotificationPushNotificationMessage>(nameof(OnNewNotification), notification => OnNewNotification?.Invoke(notification));
                connection.Reconnecting += _ =>
                {
                    OnReconnecting?.Invoke();
                    return Task.CompletedTask;
                };
                // A successful reconnect raises OnConnected, just as a first start does.
                connection.Reconnected += _ =>
                {
                    OnConnected?.Invoke();
                    return Task.CompletedTask;
                };
                // A close with an error raises OnError and then OnDisconnected.
                connection.Closed += ex =>
                {
                    if (ex != null)
                        OnError?.Invoke();
                    OnDisconnected?.Invoke();
                    return Task.CompletedTask;
                };

                _connection = connection;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
