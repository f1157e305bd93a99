/*
 * An immutable pair of a session token and its expiry, kept as a string;
 * IUserSessionService.SetSession takes it.
 */
namespace Zensano.Data.Dto
{
    public class SessionInfo
    {
        public SessionInfo(string token, string tokenExpires)
        {
            Token = token;
            TokenExpires = tokenExpires;
        }

        public string Token { get; }

        public string TokenExpires { get; }
    }
}
