/*
 * Sends the app's HTTP requests and turns each response into a RestResult or a plain value, while
 * reading response headers for session tokens and app version notices. Calls to the configured API
 * share one HttpClient. A public Get/Post/Put/Delete wrapper calls an ExecuteHttpRequestAsync
 * overload, which calls TryGetResponse to add the query parameter, headers and body, send the
 * request, and store any refreshed session from the response. The caller then checks the version
 * headers first, then 503, then 401 (which clears the session), and raises ApplicationHasUpdate or
 * ApplicationIsUnderMaintenance for subscribers. Calls to outside URLs use a new RestSharp client
 * per call and skip all of this, and multipart uploads go through MultiPartClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Zensano.Data;
using Zensano.Data.Dto;
using Zensano.Data.Dto.Update;
using Zensano.Data.Security;
using Newtonsoft.Json;
using RestSharp;
using Xamarin.Forms;
using ContentType = Zensano.Data.ContentType;
using FileParameter = Zensano.Data.FileParameter;

namespace Zensano.Tenant.Domain
{
    public class HttpService : IHttpService
    {
        /// <summary>
        /// Default timeout for every call path except GetByteArray, which uses 60 seconds.
        /// RestSharp takes it in milliseconds (45 * 1000 = 45000), and the HttpClient paths use it
        /// as a cancellation delay.
        /// </summary>
        private const int RequestTimeoutSeconds = 45;
        /// <summary>
        /// Built once in the constructor and reused by every internal request. Its BaseAddress
        /// comes from ApplicationSettings.ApiUrl at construction time, and all relative URLs
        /// resolve against it.
        /// </summary>
        private readonly HttpClient client;
        private readonly IUserContext _userContext;
        private readonly IUserSessionService _userSessionService;
        private readonly IToastProvider _toastProvider;
        private readonly IUrlQueryStringService _queryStringService;
        /// <summary>
        /// Raised from inside the request pipeline before the caller gets its result. With no
        /// subscriber, the request still returns a success result carrying default data.
        /// </summary>
        public event Action ApplicationIsUnderMaintenance;
        public event Action<UpdateDetails> ApplicationHasUpdate;

        public HttpService(IUserContext userContext, IUserSessionService userSessionService, IToastProvider toastProvider, IUrlQueryStringService queryStringService)
        {
            _userContext = userContext;
            _userSessionService = userSessionService;
            _toastProvider = toastProvider;
            _queryStringService = queryStringService;
            client = NewDefaultClient();
        }

        /// <summary>
        /// Gives the subscriber counts as [maintenance, update]. For example, {1, 0} means one
        /// maintenance handler and no update handler; an event with no subscribers counts as 0.
        /// </summary>
        public int[] GetNumberOfDelegates()
        {
            return new[] {
                ApplicationIsUnderMaintenance?.GetInvocationList().Length ?? 0,
                ApplicationHasUpdate?.GetInvocationList().Length ?? 0 };
        }

        /// <summary>
        /// Sends DELETE to baseUrl itself, with no relative path, through a throwaway RestClient,
        /// and adds each dictionary entry as a header. No session, version or maintenance handling
        /// applies here. The result is marked Success whatever the status code, so callers must
        /// check the code, and deserialization errors reach the caller because nothing catches
        /// them.
        /// </summary>
        public Task<RestResult<T>> DeleteExternalApiAsync<T>(string baseUrl, Dictionary<string, string> authenticationToken = null) where T : class
        {
            var options = new RestClientOptions(baseUrl)
			{
				MaxTimeout = RequestTimeoutSeconds * 1000,
			};
			using (var client = new RestClient(options))
			{
				var request = new RestRequest();

				request.Method = Method.Delete;

				if (authenticationToken != null)
				{
					foreach (var item in authenticationToken)
					{
						request.AddHeader(item.Key, item.Value);
					}
				}

				// Execute is synchronous, so the calling thread waits up to the timeout. The Task
				// returned is already complete.
				RestResponse response = client.Execute(request);
				return Task.FromResult(RestResult<T>.Success(JsonConvert.DeserializeObject<T>(response.Content), response.StatusCode));
			}
        }
        /// <summary>
        /// POST to baseUrl. jsonBody, when not empty, is sent with the application/json type, and
        /// payload's properties are added as request parameters through AddObject; both can be
        /// given together. Like the other external calls, any status counts as Success.
        /// </summary>
        public Task<RestResult<T>> PostExternalApiAsync<T>(string baseUrl, object payload, string jsonBody, Dictionary<string, string> authenticationToken = null) where T : class
        {
            var options = new RestClientOptions(baseUrl)
			{
				MaxTimeout = RequestTimeoutSeconds * 1000,
			};
			using (var client = new RestClient(options))
			{
				var request = new RestRequest();

				request.Method = Method.Post;

				if (authenticationToken != null)
				{
					foreach (var item in authenticationToken)
					{
						request.AddHeader(item.Key, item.Value);
					}
				}

				if (!string.IsNullOrEmpty(jsonBody))
					request.AddJsonBody<string>(jsonBody, "application/json");

				if (payload != null)
					request.AddObject(payload);

				RestResponse response = client.Execute(request);
				return Task.FromResult(RestResult<T>.Success(JsonConvert.DeserializeObject<T>(response.Content), response.StatusCode));
			}
        }
        /// <summary>
        /// GET to baseUrl with optional headers, built the same way as the external DELETE.
        /// </summary>
        public Task<RestResult<T>> GetExternalApiAsync<T>(string baseUrl, Dictionary<string, string> authenticationToken = null) where T : class
        {
            var options = new RestClientOptions(baseUrl)
			{
				MaxTimeout = RequestTimeoutSeconds * 1000,
			};
			using (var client = new RestClient(options))
			{
				var request = new RestRequest();

				if (authenticationToken != null)
				{
					foreach (var item in authenticationToken)
					{
						request.AddHeader(item.Key, item.Value);
					}
				}

				RestResponse response = client.Execute(request);
				return Task.FromResult(RestResult<T>.Success(JsonConvert.DeserializeObject<T>(response.Content), response.StatusCode));
			}
        }

        /// <summary>
        /// Does nothing when the response or its Error is null. A user-friendly error shows its own
        /// message together with responseType; any other error shows only the generic toast.
        /// </summary>
        public async Task HandleTenantHttpResponseErrorMessageAsync<T>(TenantHttpResponse<T> response, Enum responseType = null)
        {
            if (response?.Error is null)
                return;

            if (response.Error.IsUserFriendly)
                await _toastProvider.ShowErrorToastAsync(response.Error.Message, responseType: responseType);
            else
                await _toastProvider.ShowGenericErrorToastAsync();
        }

        /// <summary>
        /// Header-less GET to an external URL. Any exception, including a deserialization failure,
        /// is rethrown as a plain Exception that carries only the original message.
        /// </summary>
        public Task<RestResult<T>> GetExternalApiAsync<T>(string baseUrl)
            where T : class
        {
            try
            {
                var client = new RestClient(new RestClientOptions(baseUrl)
				{
					MaxTimeout = RequestTimeoutSeconds * 1000
				});
				
				var request = new RestRequest();
                RestResponse response = client.Execute(request);
                return Task.FromResult(RestResult<T>.Success(JsonConvert.DeserializeObject<T>(response.Content), response.StatusCode));
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Sends a GET with no body and a JSON content type. Only a status equal to successCode is
        /// deserialized into T. For example, with successCode Created, a 200 reply becomes a
        /// failure whose message is the body text.
        /// </summary>
        public async Task<RestResult<T>> GetAsync<T>(
            string relativeUrl,
            HttpStatusCode successCode = HttpStatusCode.OK,
            bool skipDefaultToken = false,
            IDictionary<string, string> customHeaders = null
            )
        {
            return (await ExecuteHttpRequestAsync<T>(
                relativeUrl,
                HttpMethod.Get,
                null,
                ContentType.Json,
                successCode,
                skipDefaultToken,
                customHeaders
            ));
        }

        /// <summary>
        /// A null timeoutInSeconds falls back to the 45-second default. files only take effect when
        /// type is MultipartFiles.
        /// </summary>
        public async Task<RestResult<T>> PostAsync<T>(
            string relativeUrl,
            object data,
            ContentType type = ContentType.Json,
            HttpStatusCode successCode = HttpStatusCode.OK,
            bool skipDefaultToken = false,
            IDictionary<string, string> customHeaders = null,
            IEnumerable<FileParameter> files = null,
            int? timeoutInSeconds = null)
        {
            return (await ExecuteHttpRequestAsync<T>(
                relativeUrl,
                HttpMethod.Post,
                data,
                type,
                successCode,
                skipDefaultToken,
                customHeaders,
                files,
                timeoutInSeconds ?? RequestTimeoutSeconds
            ));
        }

        /// <summary>
        /// Uses the default Authorization header, no custom headers, and the 45-second timeout.
        /// </summary>
        public async Task<RestResult<T>> PutAsync<T>(string relativeUrl, object data, ContentType type = ContentType.Json, HttpStatusCode successCode = HttpStatusCode.OK)
        {
            return (await ExecuteHttpRequestAsync<T>(relativeUrl, HttpMethod.Put, data, type, successCode));
        }

        /// <summary>
        /// The result's value is the status code itself, and any status other than 401 and 503
        /// counts as success; for example, a 500 gives Success(500). ignoreTimeoutException only
        /// suppresses the toast on a timeout.
        /// </summary>
        public async Task<RestResult<HttpStatusCode>> PostAsync(string relativeUrl, object data, ContentType type = ContentType.Json, IEnumerable<FileParameter> files = null, bool ignoreTimeoutException = false)
        {
            return (await this.ExecuteHttpRequestAsync(relativeUrl, HttpMethod.Post, data, type, files, ignoreTimeoutException));
        }

        /// <summary>
        /// PUT that reports only the status code, through the same untyped pipeline.
        /// </summary>
        public async Task<RestResult<HttpStatusCode>> PutAsync(string relativeUrl, object data, ContentType type = ContentType.Json)
        {
            return (await this.ExecuteHttpRequestAsync(relativeUrl, HttpMethod.Put, data, type));
        }

        /// <summary>
        /// DELETE with no body, through the same untyped pipeline.
        /// </summary>
        public async Task<RestResult<HttpStatusCode>> DeleteAsync(string relativeUrl)
        {
            return (await this.ExecuteHttpRequestAsync(relativeUrl, HttpMethod.Delete, null, ContentType.Json));
        }

        /// <summary>
        /// Builds the headers sent with every internal request. Custom headers are applied last, so
        /// they replace a default of the same name, including Authorization and the X-Resident-App
        /// headers.
        /// </summary>
        private void AddRequestHeaders(HttpRequestMessage request, bool skipDefaultToken = false, IDictionary<string, string> customHeaders = null)
        {
            // An old Authorization header is removed before anything else. Because of this,
            // skipDefaultToken=true sends no Authorization unless customHeaders supplies one.
            if (request.Headers.Contains("Authorization"))
                request.Headers.Remove("Authorization");

            if (!skipDefaultToken)
                AddHeader(request, "Authorization", GetAuthorizationHeaderValue());

            if (!request.Headers.Contains("X-Resident-App"))
                request.Headers.Add("X-Resident-App", SystemInfo.IsAndroidSystem ? "Android" : "iOS");

            if (!request.Headers.Contains("X-Resident-App-Installed-Version"))
                request.Headers.Add("X-Resident-App-Installed-Version", SystemInfo.CurrentVersion);
            
            if (customHeaders != null && customHeaders.Any())
            {
                foreach (var customHeader in customHeaders)
                    AddHeader(request, customHeader.Key, customHeader.Value);
            }
        }

        /// <summary>
        /// Removes the header first, then adds it only when both name and value are non-empty, so
        /// an empty value simply deletes the header. TryAddWithoutValidation stores the value
        /// without parsing it, so a value like "scheme token" is accepted exactly as written.
        /// </summary>
        private void AddHeader(HttpRequestMessage request, string headerName, string headerValue)
        {
            if (request.Headers.Contains(headerName))
                request.Headers.Remove(headerName);

            if (!String.IsNullOrEmpty(headerName) && !String.IsNullOrEmpty(headerValue))
                request.Headers.TryAddWithoutValidation(headerName, headerValue);
        }

        /// <summary>
        /// Joins the session's challenge word and token with one space. With no token it returns
        /// null, and AddHeader then leaves Authorization off the request.
        /// </summary>
        private string GetAuthorizationHeaderValue()
        {
            var token = _userSessionService.GetToken();
            return !string.IsNullOrEmpty(token) ? $"{_userSessionService.AUTHORIZATION_CHALLENGE} {token}" : null;
        }

        /// <summary>
        /// Takes the platform HttpClient from the Xamarin DependencyService. A blank ApiUrl leaves
        /// whatever BaseAddress that client already has.
        /// </summary>
        private HttpClient NewDefaultClient(bool skipDefaultToken = false, IDictionary<string, string> customHeaders = null)
        {
            var client = DependencyService.Get<IHttpClientService>().GetHttpClient();

            if (!String.IsNullOrWhiteSpace(ApplicationSettings.ApiUrl))
            {
                // The trailing slash matters for relative resolution. A base ending in ".../api"
                // resolves "users" to ".../users", while ".../api/" gives ".../api/users".
                var url = ApplicationSettings.ApiUrl.EndsWith("/", StringComparison.InvariantCultureIgnoreCase)
                    ? ApplicationSettings.ApiUrl
                    : ApplicationSettings.ApiUrl + "/";

                client.BaseAddress = new Uri(url);
            }

            return client;
        }

        /// <summary>
        /// Shared send step for the untyped and typed pipelines. The URL first gets the current
        /// property query parameter, then headers and optional content are added. SetUserSession
        /// runs on every response that arrives, whatever its status, so even a 401 passes through
        /// it before the caller clears the session.
        /// </summary>
        private async Task<HttpResponseMessage> TryGetResponse(HttpClient client, string relativeUrl, HttpMethod method, object payload, ContentType type, IEnumerable<FileParameter> files = null, bool skipDefaultToken = false, IDictionary<string, string> headers = null, int timeoutInSeconds = RequestTimeoutSeconds)
        {
            HttpResponseMessage response = null;
            var request = new HttpRequestMessage(method, _queryStringService.GetUrlWithCurrentPropertyParam(relativeUrl));
            AddRequestHeaders(request, skipDefaultToken, headers);

            // The timeout works by cancellation. When it fires, SendAsync throws
            // TaskCanceledException, which IsTimeoutException counts as a timeout.
            var source = new CancellationTokenSource();
            source.CancelAfter(TimeSpan.FromSeconds(timeoutInSeconds));

            // A body is built only when payload or files are given. With files but a null payload
            // and type Json, TryPackPayload returns null and the request goes out without a body.
            if (payload != null || files != null)
            {
                // The content is disposed only after SendAsync has completed, so the body is fully
                // sent before it is released.
                using (var content = TryPackPayload(payload, type, files))
                {
                    request.Content = content;
                    response = await client.SendAsync(request, source.Token);
                }
            }
            else
            {
                response = await client.SendAsync(request, source.Token);
            }

            SetUserSession(response);
            return response;
        }

        /// <summary>
        /// Returns true for any non-null response; the status code plays no part.
        /// </summary>
        private bool TryValidateResponse(HttpResponseMessage response)
        {
            return response != null;
        }

        /// <summary>
        /// Untyped pipeline, checked in this order: update notice, then 503, then a null response,
        /// then 401. An update notice wins over every status and returns Success(OK). There is no
        /// successCode check, so any other status is returned as a success.
        /// </summary>
        private async Task<RestResult<HttpStatusCode>> ExecuteHttpRequestAsync(
            string relativeUrl,
            HttpMethod method,
            object payload,
            ContentType type,
            IEnumerable<FileParameter> files = null,
            bool ignoreTimeoutException = false)
        {
            try
            {
                var response = await TryGetResponse(client, relativeUrl, method, payload, type, files);
                // A null response maps to status 0.
                var statusCode = response?.StatusCode ?? 0;
                var updateDetails = await GetUpdateDetailsAsync(response);

                if (updateDetails.HasUpdate)
                {
                    return await AppUpdateReturn<HttpStatusCode>(HttpStatusCode.OK, updateDetails);
                }
                if (statusCode == HttpStatusCode.ServiceUnavailable)
                {
                    return await AppUnderMaintenanceAndReturn<HttpStatusCode>(statusCode);
                }
                else if (TryValidateResponse(response))
                {            
                    if (statusCode == HttpStatusCode.Unauthorized)
                    {
                        _userSessionService.ClearSession();
                        return RestResult<HttpStatusCode>.Failure(statusCode);
                    }
                    return RestResult<HttpStatusCode>.Success(statusCode, statusCode);
                }
                else
                    return RestResult<HttpStatusCode>.Failure(new ZensanoHttpException("Returned HttpResponseMessage object is invalid."), statusCode);
            }
            catch (Exception e)
            {
                // A recognised timeout under ignoreTimeoutException returns the failure without
                // showing a toast. Every other exception shows the generic toast first.
                if (ignoreTimeoutException && IsTimeoutException(e))
                    return RestResult<HttpStatusCode>.Failure(new ZensanoHttpException("Generic error occurred", e));

                await ShowToastMessageAsync();
                return RestResult<HttpStatusCode>.Failure(new ZensanoHttpException("Generic error occurred", e));
            }
        }

        /// <summary>
        /// Checks only the top-level exception, not its inner exceptions. TaskCanceledException
        /// also covers the timeout set in TryGetResponse. A socket drop is matched by the type name
        /// "SocketException" together with the exact message "Socket closed", ignoring case.
        /// </summary>
        private bool IsTimeoutException(Exception ex)
        {
            if (ex == null) return false;

            if (ex is TimeoutException || ex is TaskCanceledException)
                return true;

            var type = ex.GetType().Name;
            var message = ex.Message;

            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(message))
                return false;

            if (type.Equals("SocketException", StringComparison.InvariantCultureIgnoreCase)
                && message.Equals("Socket closed", StringComparison.InvariantCultureIgnoreCase))
                return true;

            return false;
        }
        
        /// <summary>
        /// Same flow as the untyped pipeline, but without files or the timeout option, so every
        /// exception shows the generic toast.
        /// </summary>
        private async Task<RestResult<HttpStatusCode>> ExecuteChatHttpRequestAsync(string relativeUrl, HttpMethod method, object payload, ContentType type)
        {
            try
            {
                var response = await TryGetResponse(client, relativeUrl, method, payload, type);
                var statusCode = response?.StatusCode ?? 0;
                var updateDetails = await GetUpdateDetailsAsync(response);

                if (updateDetails.HasUpdate)
                {
                    return await AppUpdateReturn<HttpStatusCode>(HttpStatusCode.OK, updateDetails);
                }
                else if (statusCode == HttpStatusCode.ServiceUnavailable)
                {
                    return await AppUnderMaintenanceAndReturn<HttpStatusCode>(statusCode);
                }
                else if (TryValidateResponse(response))
                {
                    if (statusCode == HttpStatusCode.Unauthorized)
                    {
                        _userSessionService.ClearSession();
                        return RestResult<HttpStatusCode>.Failure(statusCode);
                    }
                    return RestResult<HttpStatusCode>.Success(statusCode, statusCode);
                }
                else
                    return RestResult<HttpStatusCode>.Failure(new ZensanoHttpException("Returned HttpResponseMessage object is invalid."), statusCode);
            }
            catch (Exception e)
            {
                await ShowToastMessageAsync();
                return RestResult<HttpStatusCode>.Failure(new ZensanoHttpException("Generic error occurred", e));
            }
        }

        /// <summary>
        /// Typed pipeline. Unlike the untyped one, a null response shows a toast, and only a status
        /// equal to successCode is deserialized. Any other status becomes a failure whose message
        /// is the response body or, if the body is empty, a fixed text; for example, an empty 404
        /// gives "Unhandled status code - NotFound".
        /// </summary>
        private async Task<RestResult<T>> ExecuteHttpRequestAsync<T>(
            string relativeUrl,
            HttpMethod method,
            object payload,
            ContentType type,
            HttpStatusCode successCode,
            bool skipDefaultToken = false,
            IDictionary<string, string> customHeaders = null,
            IEnumerable<FileParameter> files = null,
            int timeoutInSeconds = RequestTimeoutSeconds
        )
        {
            try
            {
                var response = await TryGetResponse(client, relativeUrl, method, payload, type, files, skipDefaultToken, customHeaders, timeoutInSeconds);
                var statusCode = response?.StatusCode ?? 0;
                var updateDetails = await GetUpdateDetailsAsync(response);

                if (updateDetails.HasUpdate)
                {
                    return await AppUpdateReturn<T>(HttpStatusCode.OK, updateDetails);
                }
                if (statusCode == HttpStatusCode.ServiceUnavailable)
                {
                    return await AppUnderMaintenanceAndReturn<T>(statusCode);
                }
                if (!TryValidateResponse(response))
                {
                    await ShowToastMessageAsync();
                    return RestResult<T>.Failure(new ZensanoHttpException("Returned HttpResponseMessage object is invalid."));
                }
                if (statusCode == HttpStatusCode.Unauthorized)
                {
                    _userSessionService.ClearSession();
                    return RestResult<T>.Failure(statusCode);
                }
                if (statusCode == successCode)
                {
                    // If the body is not valid JSON for T, the exception is caught below, which
                    // shows the generic toast and returns a generic failure.
                    return RestResult<T>.Success(JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync()), statusCode);
                }
                else
                {
                    string message = await response.Content.ReadAsStringAsync();

                    if (!string.IsNullOrEmpty(message))
                        return RestResult<T>.Failure(new ZensanoHttpException(message), statusCode);

                    return RestResult<T>.Failure(new ZensanoHttpException($"Unhandled status code - {response.StatusCode}"), statusCode);
                }
            }
            catch (Exception e)
            {
                await ShowToastMessageAsync();
                return RestResult<T>.Failure(new ZensanoHttpException("Generic error occurred", e));
            }
        }

        /// <summary>
        /// Builds its own request instead of using TryGetResponse, with default headers only and a
        /// fixed 60-second timeout. It succeeds only when the status equals successCode and content
        /// exists. Every other path shows a toast and returns a failure with code 0, so the
        /// server's real status is not returned.
        /// </summary>
        public async Task<RestResult<byte[]>> GetByteArray(string relativeUrl, HttpStatusCode successCode = HttpStatusCode.OK)
        {
            try
            {
                using (var cts = new CancellationTokenSource())
                {
                    cts.CancelAfter(TimeSpan.FromSeconds(60));
                    relativeUrl = _queryStringService.GetUrlWithCurrentPropertyParam(relativeUrl);

                    var request = new HttpRequestMessage(HttpMethod.Get, relativeUrl);

                    AddRequestHeaders(request);

                    var response = await client.SendAsync(request, cts.Token);

                    SetUserSession(response);

                    // SendAsync either returns a response or throws, so a response is always
                    // present from here on.
                    var code = response.StatusCode;

                    var details = await GetUpdateDetailsAsync(response);

                    if (details.HasUpdate)
                    {
                        return await AppUpdateReturn<byte[]>(HttpStatusCode.OK, details);
                    }
                    else if (code == HttpStatusCode.ServiceUnavailable)
                    {
                        return await AppUnderMaintenanceAndReturn<byte[]>(code);
                    }
                    else if (code == HttpStatusCode.Unauthorized)
                    {
                        _userSessionService.ClearSession();
                        return RestResult<byte[]>.Failure(code);
                    }
                    else if (code == successCode)
                    {
                        if (response?.Content != null)
                        {
                            return RestResult<byte[]>.Success(await response.Content.ReadAsByteArrayAsync(), code);
                        }
                    }

                    // Reached for any status not handled above, or for a matching status with no
                    // content.
                    await ShowToastMessageAsync();
                    return RestResult<byte[]>.Failure(default(HttpStatusCode));
                }
            }
            catch (Exception e)
            {
                await ShowToastMessageAsync();
                return RestResult<byte[]>.Failure(e, default(HttpStatusCode));
            }
        }

        /// <summary>
        /// Turns the payload into request content according to type. A null payload yields no
        /// content, except for multipart, which may carry files alone.
        /// </summary>
        private HttpContent TryPackPayload(object payload, ContentType type, IEnumerable<FileParameter> multipartFiles = null)
        {
            if (payload is null && type != ContentType.MultipartFiles)
                return null;

            switch (type)
            {
                case ContentType.Json:
                    return new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
                case ContentType.UrlEncoded:
                    // The payload must be a sequence of string key/value pairs. Any other type
                    // makes the cast give null, the FormUrlEncodedContent constructor then throws,
                    // and the caller's catch turns that into a generic failure.
                    return new FormUrlEncodedContent(payload as IEnumerable<KeyValuePair<string, string>>);
                case ContentType.MultipartFiles:
                    // The JSON model goes in a part named "model". Each file goes in a part named
                    // "file", with its own file name and content type.
                    var content = new MultipartFormDataContent();

                    if (payload != null)
                        content.Add(new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json"), "model");

                    if (multipartFiles != null && multipartFiles.Any())
                    {
                        foreach (var file in multipartFiles)
                        {
                            var contentFile = new ByteArrayContent(file.File);
                            contentFile.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);
                            content.Add(contentFile, "file", file.FileName);
                        }
                    }

                    return content;
                default:
                    // Any other content type throws; the calling pipeline catches this and returns
                    // a generic failure.
                    throw new NotImplementedException("unsupported content type");
            }
        }

        /// <summary>
        /// Multipart upload through MultiPartClient that returns the deserialized body, or
        /// default(T) on any handled failure. Only WebException is caught around the request; any
        /// other exception reaches the caller.
        /// </summary>
        public async Task<T> TryOrThrowMultiPart<T>(string relativeUrl, IEnumerable<KeyValuePair<string, object>> parts)
        {
            T result = default;

            try
            {
                relativeUrl = _queryStringService.GetUrlWithCurrentPropertyParam(relativeUrl);

                // The full URL is built by Path.Combine from ApiUrl and the relative path, not
                // from the shared client's BaseAddress.
                var newUrl = Path.Combine(ApplicationSettings.ApiUrl, relativeUrl);

                using (var response = await MultiPartClient.MultipartFormDataPost(_userSessionService.GetToken(), newUrl, parts))
                {
                    SetUserSession(response);

                    var stream = response.GetResponseStream();
                    string responseString;

                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                        responseString = await reader.ReadToEndAsync();

                    try
                    {
                        // The Error callback resets result but does not mark the error handled. A
                        // JSON error therefore still throws into the catch below, and result stays
                        // default.
                        result = JsonConvert.DeserializeObject<T>(
                            responseString,
                            new JsonSerializerSettings
                            {
                                Error = (sender, args) =>
                                {
                                    result = default;
                                }
                            }
                        );
                    }
                    catch (Exception)
                    {
                        // A 2xx status means the server probably took the request even though its
                        // reply could not be read. The user is therefore told to check their
                        // maintenance request list instead of seeing the generic error.
                        if ((int)response.StatusCode >= 200 && (int)response.StatusCode < 300)
                        {
                            await _toastProvider.ShowCustomErrorToastAsync("Something went wrong while processing your request. Please check your list of maintenance requests to see if submission was successful.");
                        }
                        else
                        {
                            await ShowToastMessageAsync();
                        }
                    }
                }
            }
            catch (WebException)
            {
                await ShowToastMessageAsync();
            }
            return result;
        }

        /// <summary>
        /// Posts the multipart parts and returns only the status code. The URL is used as given,
        /// without the property query parameter, and a WebException gives code 0 after a toast.
        /// </summary>
        public async Task<HttpStatusCode> TryOrThrowMultiPart(string relativeUrl, IEnumerable<KeyValuePair<string, object>> parts)
        {
            try
            {
                var newUrl = Path.Combine(ApplicationSettings.ApiUrl, relativeUrl);

                var response = await MultiPartClient.MultipartFormDataPost(_userSessionService.GetToken(), newUrl, parts);

                SetUserSession(response);

                return response?.StatusCode ?? 0;
            }
            catch (WebException)
            {
                await ShowToastMessageAsync();

                return default(HttpStatusCode);
            }
        }

        /// <summary>
        /// Takes the last comma-separated entry and trims it. For example, "a, b , c" gives "c",
        /// "a," gives "a", and ",," or "" gives null.
        /// </summary>
        private string GetLastItem(string items)
        {
            if (items is null) return null;

            return items.Split(',', StringSplitOptions.RemoveEmptyEntries)
                .LastOrDefault()?.Trim();
        }

        /// <summary>
        /// Reads the first value of the refreshed-token and expiry headers. It always calls
        /// SetSession, even when both headers are missing and the SessionInfo holds two nulls.
        /// </summary>
        private void SetUserSession(HttpResponseMessage responseMessage)
        {
            string authorizationValues = responseMessage.Headers.TryGetValues("X-Set-Authorization", out var values) ? values.FirstOrDefault() : null;
            string tokenExpiryValues = responseMessage.Headers.TryGetValues("X-Token-Expires", out var expiryValues) ? expiryValues.FirstOrDefault() : null;

            SessionInfo sessionInfo = new SessionInfo(GetLastItem(authorizationValues), GetLastItem(tokenExpiryValues));

            _userSessionService.SetSession(sessionInfo);
        }

        /// <summary>
        /// Same as the HttpResponseMessage version. GetResponseHeader returns an empty string for a
        /// missing header, which GetLastItem turns into null.
        /// </summary>
        private void SetUserSession(HttpWebResponse responseMessage)
        {
            SessionInfo sessionInfo = new SessionInfo(
                GetLastItem(responseMessage.GetResponseHeader("X-Set-Authorization")),
                GetLastItem(responseMessage.GetResponseHeader("X-Token-Expires")));

            _userSessionService.SetSession(sessionInfo);
        }

        private async Task ShowToastMessageAsync()
        {
            await _toastProvider.ShowGenericErrorToastAsync();
        }

        /// <summary>
        /// Raises the maintenance event, then returns Success with default data and the 503 code.
        /// Callers must look at the code to tell this case apart from a real success.
        /// </summary>
        private async Task<RestResult<T>> AppUnderMaintenanceAndReturn<T>(HttpStatusCode code)
        {
            await AppUnderMaintenance();
            return RestResult<T>.Success(default, code);
        }

        private Task AppUnderMaintenance()
        {
            ApplicationIsUnderMaintenance?.Invoke();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Not asynchronous despite returning a Task. The response must not be null. With no
        /// X-Resident-App-Version header, HasUpdate stays false. When the installed version is
        /// older, the subject, message and link headers must all be present, because First() throws
        /// if any is missing.
        /// </summary>
        private Task<UpdateDetails> GetUpdateDetailsAsync(HttpResponseMessage response)
        {
            var result = new UpdateDetails();

            if (!response.Headers.TryGetValues("X-Resident-App-Version", out var versionValues) ||
                versionValues is null ||
                !versionValues.Any())
            {
                return Task.FromResult(result);
            }
            
            var activeVersion = versionValues.First();

            var installedVersion = SystemInfo.CurrentVersion;

            var hasUpdate = IsOlderVersionInstalled(activeVersion, installedVersion);

            if (hasUpdate)
            {
                response.Headers.TryGetValues("X-Resident-App-Version-Subject", out var titleValues);
                response.Headers.TryGetValues("X-Resident-App-Version-Message", out var contentValues);
                response.Headers.TryGetValues("X-Resident-App-Version-Update-Link", out var linkValues);

                result.MessageTitle = titleValues.First();
                result.MessageContent = contentValues.First();
                result.UpdateLink = linkValues.First();
                result.HasUpdate = hasUpdate;
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Expects "major.minor.patch-build"; for example, "2.5.1-37" gives (2, 5, 1, 37). A string
        /// without '-' or with fewer than three dotted numbers throws, and that exception reaches
        /// the request pipeline's catch.
        /// </summary>
        private (int major, int minor, int patch, int versionBuild) GetVersionInfo(string version)
        {
            var beforeBuildNo = version.Substring(0, version.IndexOf('-'));
            var buildNo = Convert.ToInt32(version.Substring(beforeBuildNo.Length + 1));

            var versionNos = beforeBuildNo.Split('.')
                .Select(part => System.Convert.ToInt32(part))
                .ToList();

            return (versionNos[0], versionNos[1], versionNos[2], buildNo);
        }

        /// <summary>
        /// Compares the fields in order and stops at the first one that differs. For example,
        /// available 2.5.1-37 against installed 2.4.9-100 stops at minor: 5 &gt; 4, so true. Equal
        /// versions return false.
        /// </summary>
        private bool IsOlderVersionInstalled(string activeVersion, string installedVersion)
        {
            var available = GetVersionInfo(activeVersion);
            var installed = GetVersionInfo(installedVersion);

            if (available.major != installed.major)
                return available.major > installed.major;

            else if (available.minor != installed.minor)
                return available.minor > installed.minor;

            else if (available.patch != installed.patch)
                return available.patch > installed.patch;

            return available.versionBuild > installed.versionBuild;
        }

        /// <summary>
        /// Raises the update event, then returns Success with default data and code OK, whatever
        /// status the server actually sent.
        /// </summary>
        private async Task<RestResult<T>> AppUpdateReturn<T>(HttpStatusCode code, UpdateDetails updateDetails)
        {
            await AppUpdate(updateDetails);
            return RestResult<T>.Success(default, code);
        }

        private Task AppUpdate(UpdateDetails updateDetails)
        {
            ApplicationHasUpdate?.Invoke(updateDetails);
            return Task.CompletedTask;
        }
    }
}
