/*
 * Extends RestResult with a typed payload and an HTTP status code, both read-only after creation.
 * Success stores the data and the code. Each Failure overload leaves Data at default(T) and takes
 * an exception, a status code, or both, and always sets IsSuccessful to false.
 */
using System;
using System.Net;

namespace Zensano.Data
{
    public class RestResult<T> : RestResult
    {
        protected RestResult(bool isSuccessful, T data, HttpStatusCode code) : base(isSuccessful)
        {
            Data = data;
            Code = code;
        }

        protected RestResult(Exception ex, HttpStatusCode code) : this(false, default, code)
        {
            Exception = ex;
        }

        public HttpStatusCode Code { get; }
        public T Data { get; }

        public static RestResult<T> Failure(Exception ex, HttpStatusCode code)
        {
            return new RestResult<T>(ex, code);
        }

        /// <summary>
        /// Hides the base Failure so that it returns RestResult&lt;T&gt;; Code is left as default,
        /// which is numeric 0 rather than a real HTTP status.
        /// </summary>
        public static new RestResult<T> Failure(Exception ex)
        {
            return new RestResult<T>(ex, default);
        }

        public static RestResult<T> Failure(HttpStatusCode code)
        {
            return new RestResult<T>(false, default, code);
        }

        public static RestResult<T> Success(T data, HttpStatusCode code)
        {
            return new RestResult<T>(true, data, code);
        }
    }
}
