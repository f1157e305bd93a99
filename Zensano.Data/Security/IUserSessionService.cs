/*
 * Two session holders. IUserSessionService keeps the app token and reports its status;
 * BroadcastService reads GetToken for the hub. IBmxSessionService keeps a separate bearer token
 * together with its expiry and authentication code.
 */
using Zensano.Data.Dto;

namespace Zensano.Data.Security
{
    public interface IUserSessionService
    {
        string AUTHORIZATION_CHALLENGE { get; }

        void ClearSession();

        UserSessionStatus GetSessionStatus();

        string GetToken();

        void SetSession(SessionInfo sessionInfo);
    }

    public interface IBmxSessionService
    {
        void ClearSession();

        string GetBmxBearerToken();

        void SetBmxBearerToken(string bearerToken);

        void SetBmxSession(string bearerToken, System.DateTime expiry, string authenticationCode);
    }

    public enum UserSessionStatus
    {
        None,
        Valid,
        TempLocked,
        Expired
    }
}
