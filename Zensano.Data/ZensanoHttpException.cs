/*
 * Exception type for HTTP failures, with a message-only constructor and one that also takes an
 * inner exception.
 */
using System;

namespace Zensano.Data
{
    public class ZensanoHttpException: Exception
    {
        public ZensanoHttpException(string message) : base(message)
        {
        }

        public ZensanoHttpException(string message, Exception ex) : base(message, ex)
        {
        }
    }
}
