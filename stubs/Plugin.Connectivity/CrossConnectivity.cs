// Stand-in for Xam.Plugin.Connectivity: reachability checks done for real over this machine's network.
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    /// <summary>
    /// Unlike the plugin's implementation, this class has no ConnectivityChanged event and no
    /// ConnectionTypes or Bandwidths, so connectivity can only be polled.
    /// </summary>
    public class ConnectivityImplementation
    {
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();

        public async Task<bool> IsReachable(string host, int msTimeout = 5000)
        {
            try
            {
                using (var ping = new Ping())
                    return (await ping.SendPingAsync(host, msTimeout)).Status == IPStatus.Success;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    var connect = client.ConnectAsync(host, port);
                    return await Task.WhenAny(connect, Task.Delay(msTimeout)) == connect && !connect.IsFaulted && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
