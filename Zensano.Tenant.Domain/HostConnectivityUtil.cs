/*
 * Answers connectivity questions: whether the device has internet access, and whether a named host
 * responds on the local network or at a remote port. Both reachability checks return false for a
 * blank host or a timeout outside 2 to 30 seconds. Otherwise they convert the seconds to
 * milliseconds, e.g. 5 to 5000, for the plugin call.
 */
using System.Threading.Tasks;
using Plugin.Connectivity;
using Xamarin.Essentials;

namespace Zensano.Tenant.Domain
{
    public class HostConnectivityUtil : IHostConnectivityUtil
    {
        public bool IsInternetConnectionAvailable()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        public async Task<bool> IsLANHostReachableAsync(string host, int timeOutInSec = 5)
        {
            if(string.IsNullOrWhiteSpace(host) || timeOutInSec < 2 || timeOutInSec > 30)
            {
                return false;
            }

            var timeOutInMilliSec = timeOutInSec * 1000;
            return await CrossConnectivity.Current.IsReachable(host, timeOutInMilliSec);
        }

        public async Task<bool> IsRemoteHostReachableAsync(string host, int port = 80, int timeOutInSec = 5)
        {
            // The remote check also rejects ports outside 1 to 65535 and skips probing entirely
            // when there is no internet access.
            if(string.IsNullOrWhiteSpace(host) || timeOutInSec < 2 || timeOutInSec > 30 || port < 1 || port > 65535
                || !IsInternetConnectionAvailable())
            {
                return false;
            }

            var timeOutInMilliSec = timeOutInSec * 1000;

            return await CrossConnectivity.Current.IsRemoteReachable(host, port, timeOutInMilliSec);
        }
    }
}
