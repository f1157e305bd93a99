/*
 * Supplies an HttpClient; how it is created or shared is left to the implementation.
 */
using System.Net.Http;

namespace Zensano.Data
{
    public interface IHttpClientService
    {
        HttpClient GetHttpClient();
    }
}
