/*
 * Declares the query string builder and the network reachability checks. ChatService calls the
 * long overload with an empty url and gives page and pageNumber the same value, and rpp and
 * pageSize the same value.
 */
using System.Collections.Generic;

namespace Zensano.Tenant.Domain
{
    public interface IUrlQueryStringService
    {
        string GetUrlWithCurrentPropertyParam(string url);

        string GetUrlWithCustomParams(string url, IDictionary<string, string> parameters);

        string GetUrlWithCustomParams(string url, int? page = null, int? pageNumber = null, int? rpp = null, int? pageSize = null, IEnumerable<string> embeds = null, IDictionary<string, string> orderByProperties = null, IDictionary<string, string> customParams = null);
    }

    public interface IHostConnectivityUtil
    {
        bool IsInternetConnectionAvailable();

        /// <summary>
        /// Timeouts are in seconds, 5 by default, and the remote check's port defaults to 80.
        /// </summary>
        System.Threading.Tasks.Task<bool> IsLANHostReachableAsync(string host, int timeOutInSec = 5);

        System.Threading.Tasks.Task<bool> IsRemoteHostReachableAsync(string host, int port = 80, int timeOutInSec = 5);
    }
}
