/*
 * Shared helpers for reading RestResult responses, treating a null response and an unsuccessful
 * one alike.
 */
using Zensano.Data;

namespace Zensano.Tenant.Domain.Services
{
    public abstract class BaseCommunicationService
    {
        protected static T GetResponseData<T>(RestResult<T> response)
        {
            if (!IsResponseSuccess(response))
            {
                return default;
            }

            return response.Data;
        }

        protected static bool IsResponseSuccess<T>(RestResult<T> response)
        {
            // A null response counts as a failure, so GetResponseData returns default instead of
            // throwing.
            return response?.IsSuccessful ?? false;
        }
    }
}
