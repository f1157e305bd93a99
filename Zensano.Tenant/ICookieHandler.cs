/*
 * Platform hook for removing every stored cookie.
 */
namespace Zensano.Tenant
{
    public interface ICookieHandler
    {
        void ClearAllCookies();
    }
}
