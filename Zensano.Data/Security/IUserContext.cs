/*
 * Holds who is signed in: login, user id and user info, the current property, and a PIN-lock flag.
 * The Try setters report with a bool whether the value was taken.
 */
namespace Zensano.Data.Security
{
    public interface IUserContext
    {
        void Clear();

        System.Guid? GetCurrentPropertyId();

        string GetLogin();

        string GetUserId();

        UserInfoDto GetUserInfo();

        bool HasLogin();

        bool InvalidateLogin();

        bool IsPinLocked();

        void SetCurrentPropertyId(System.Guid propertyId);

        void SetPinLocked(bool locked);

        bool TrySetLogin(string login);

        bool TrySetUserInfo(UserInfoDto userInfo);
    }
}
