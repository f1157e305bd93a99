using System.Net;
using System.Net.Http;
using Zensano.Data;

[assembly: Xamarin.Forms.Dependency(typeof(Zensano.Tenant.Mobile.Droid.DependencyServices.HttpClientService))]
namespace Zensano.Tenant.Mobile.Droid.DependencyServices
{
    /// <summary>
    /// The HttpClient the shared HttpService sends its requests with: a new client for each call (the caller sets its
    /// BaseAddress), over one shared handler that keeps the session's cookies, as the platform's handler does.
    /// </summary>
    public class HttpClientService : IHttpClientService
    {
        /// <summary>
        /// Gate keeps the handler swap in ClearCookies and the handler read in GetHttpClient from
        /// interleaving.
        /// </summary>
        static readonly object Gate = new object();
        static HttpClientHandler handler = NewHandler();

        public HttpClient GetHttpClient()
        {
            // disposeHandler is false so that disposing a client leaves the shared handler and its
            // cookies usable. Clients made before a ClearCookies call keep the old handler.
            lock (Gate)
                return new HttpClient(handler, disposeHandler: false);
        }

        /// <summary>Forgets every cookie: later clients use a new handler with an empty cookie jar.</summary>
        internal static void ClearCookies()
        {
            lock (Gate)
                handler = NewHandler();
        }

        /// <summary>
        /// Cookies are stored and sent automatically. Gzip and deflate responses are decompressed
        /// before the caller reads them.
        /// </summary>
        static HttpClientHandler NewHandler() => new HttpClientHandler
        {
            CookieContainer = new CookieContainer(),
            UseCookies = true,
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
        };
    }
}
