/*
 * Wrapper for an HTTP call's outcome: the typed payload, a success flag, the status code received,
 * and optional error details with a message and whether it can be shown to the user.
 */
using System.Net;

namespace Zensano.Tenant.Domain
{
    public class TenantHttpResponse<T>
    {
        public T Data { get; set; }
        public TenantHttpResponseError Error { get; set; }
        public bool IsSuccess { get; set; }
        public HttpStatusCode OriginalStatusCode { get; set; }
    }

    public class TenantHttpResponseError
    {
        public string Message { get; set; }
        public bool IsUserFriendly { get; set; }
    }
}
