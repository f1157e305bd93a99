/*
 * Static helpers that connect, disconnect and reconnect the broadcast service resolved from
 * DIContainer, with optional toast messages. Connect returns early when already connected.
 * Otherwise it clears the old connection and initializes before connecting. Reconnect disconnects
 * without a toast and then connects, passing the caller's toast flag on.
 */
using Autofac;
using Zensano.Tenant.Domain;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Zensano.Tenant.Modules
{
    public static class BroadcastServiceHandler
    {
        /// <summary>
        /// Resolved again on every access.
        /// </summary>
        static IBroadcastService _broadcastService =>
            DIContainer.Instance.Resolve<IBroadcastService>();

        public async static Task Connect(bool showToastInfo = false)
        {
            var toastProvider = DIContainer.Instance.Resolve<Data.IToastProvider>();
            if (IsConnected())
            {
                if (showToastInfo)
                {
                    await toastProvider.ShowSuccessToastAsync("RBC Chat service connected");
                }

                return;
            }
            _broadcastService.ClearConnection();
            if (!_broadcastService.TryInitialize())
            {
                if (showToastInfo)
                {
                    // A failed initialization only shows a toast, and Connect below is still
                    // called.
                    await toastProvider.ShowErrorToastAsync("Error initializing RBC Chat service");
                }
            }

            await _broadcastService.Connect();
        }

        public async static Task Disconnect(bool showToastInfo = false)
        {
            if (IsConnected())
            {

                await _broadcastService.Disconnect();
            }
            if (showToastInfo)
            {
                // The success toast appears only if the service reports it is disconnected after
                // the attempt.
                if (!IsConnected())
                {
                    await DIContainer.Instance.Resolve<Data.IToastProvider>().ShowSuccessToastAsync("RBC Chat service disconnected");
                }

            }
        }

        public async static Task Reconnect(bool showToastInfo = false)
        {
            if (showToastInfo)
            {
                await DIContainer.Instance.Resolve<Data.IToastProvider>().ShowSuccessToastAsync("RBC Chat service reconnecting");
            }

            await Disconnect();
            await Connect(showToastInfo);
        }

        public static bool IsConnected()
        {
            return _broadcastService.IsConnected;
        }

        public static IBroadcastService GetBroadcastService()
        {
            return _broadcastService;
        }
    }
}
