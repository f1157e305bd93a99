/*
 * Declares the HTTP client contract that domain services call with relative paths, plus calls to
 * external APIs by full base URL. Typed methods return RestResult<T> and accept a successCode that
 * defaults to OK. The untyped Post and Put return a status code as their data. Two events announce
 * maintenance mode and an available update.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Zensano.Data;
using Zensano.Data.Dto.Update;

namespace Zensano.Tenant.Domain
{
    public interface IHttpService
    {
        /// <summary>
        /// Parameterless, so handlers learn only that maintenance was reported.
        /// </summary>
        event Action ApplicationIsUnderMaintenance;
        event Action<UpdateDetails> ApplicationHasUpdate;

        int[] GetNumberOfDelegates();

        /// <summary>
        /// skipDefaultToken and additionalHeaders default to false and null; ChatService passes
        /// paths with no leading slash.
        /// </summary>
        Task<RestResult<T>> GetAsync<T>(string relativeUrl, HttpStatusCode successCode = HttpStatusCode.OK, bool skipDefaultToken = false, IDictionary<string, string> additionalHeaders = null);

        Task<RestResult<T>> PostAsync<T>(string relativeUrl, object data, ContentType type = ContentType.Json, HttpStatusCode successCode = HttpStatusCode.OK, bool skipDefaultToken = false, IDictionary<string, string> customHeaders = null, IEnumerable<FileParameter> files = null, int? timeoutInSeconds = null);

        Task<RestResult<T>> PutAsync<T>(string relativeUrl, object data, ContentType type = ContentType.Json, HttpStatusCode successCode = HttpStatusCode.OK);

        /// <summary>
        /// The non-generic overloads return an HttpStatusCode as data, for calls that need no body
        /// back; ChatService's mark-as-read and send calls use them.
        /// </summary>
        Task<RestResult<HttpStatusCode>> PostAsync(string relativeUrl, object data, ContentType type = ContentType.Json, IEnumerable<FileParameter> files = null, bool ignoreTimeoutException = false);

        Task<RestResult<HttpStatusCode>> PutAsync(string relativeUrl, object data = null, ContentType type = ContentType.Json);

        Task<RestResult<HttpStatusCode>> DeleteAsync(string relativeUrl);

        /// <summary>
        /// Used for binary downloads such as chat photos; ChatService reads Data only when
        /// IsSuccessful is true.
        /// </summary>
        Task<RestResult<byte[]>> GetByteArray(string relativeUrl, HttpStatusCode successCode = HttpStatusCode.OK);

        Task<T> TryOrThrowMultiPart<T>(string relativeUrl, IEnumerable<KeyValuePair<string, object>> parts);

        Task<HttpStatusCode> TryOrThrowMultiPart(string relativeUrl, IEnumerable<KeyValuePair<string, object>> parts);

        Task HandleTenantHttpResponseErrorMessageAsync<T>(TenantHttpResponse<T> response, System.Enum responseType = null);

        /// <summary>
        /// The External variants take a full base URL rather than a relative path, take optional
        /// header values in authenticationToken, and restrict T to reference types.
        /// </summary>
        Task<RestResult<T>> GetExternalApiAsync<T>(string baseUrl, Dictionary<string, string> authenticationToken = null) where T : class;

        Task<RestResult<T>> PostExternalApiAsync<T>(string baseUrl, object payload, string jsonBody = null, Dictionary<string, string> authenticationToken = null) where T : class;

        Task<RestResult<T>> DeleteExternalApiAsync<T>(string baseUrl, Dictionary<string, string> authenticationToken = null) where T : class;
    }
}
