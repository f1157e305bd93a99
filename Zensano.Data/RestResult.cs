/*
 * Non-generic outcome of a REST call that records success or carries the exception behind a
 * failure. The constructors are protected, so instances come from Success, Failure or subclasses,
 * and IsSuccessful is fixed at creation.
 */
using System;

namespace Zensano.Data
{
    public class RestResult
    {
        protected RestResult(bool isSuccessful)
        {
            IsSuccessful = isSuccessful;
        }

        protected RestResult(Exception ex) : this(false)
        {
            Exception = ex;
        }

        public Exception Exception { get; set; }

        public bool IsSuccessful { get; }

        public static RestResult Failure(Exception ex)
        {
            return new RestResult(ex);
        }

        public static RestResult Success()
        {
            return new RestResult(true);
        }
    }
}
