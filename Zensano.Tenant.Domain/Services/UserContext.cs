/*
 * Persists the signed-in session through ILocalStorage preferences under four fixed keys and reads
 * it back on each call, with no in-memory copy. Getters turn a missing or unreadable value into
 * null or false. Setters given null remove the key. Clear runs InvalidateLogin first, dropping the
 * login and user info, then removes the property and PIN lock keys.
 */
using System;
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Data.Storage;

namespace Zensano.Tenant.Domain.Services
{
    /// <summary>
    /// Who is signed in on this device: the login (the tenant user id), the user's info, the chosen property and the PIN lock.
    /// Kept in local storage so that the next start finds them.
    /// </summary>
    public class UserContext : IUserContext
    {
        private const string LoginKey = "UserContext_Login";
        private const string UserInfoKey = "UserContext_UserInfo";
        private const string CurrentPropertyKey = "UserContext_CurrentPropertyId";
        private const string PinLockedKey = "UserContext_PinLocked";

        private readonly ILocalStorage _localStorage;

        public UserContext(ILocalStorage localStorage)
        {
            _localStorage = localStorage;
        }

        public void Clear()
        {
            InvalidateLogin();
            _localStorage.TryRemovePreferencesKey(CurrentPropertyKey);
            _localStorage.TryRemovePreferencesKey(PinLockedKey);
        }

        public Guid? GetCurrentPropertyId()
        {
            // Guid.Empty counts as no property, so a stored empty Guid reads back as null.
            return _localStorage.TryGetPreference(CurrentPropertyKey, out Guid propertyId) && propertyId != Guid.Empty ? propertyId : (Guid?)null;
        }

        public string GetLogin()
        {
            return _localStorage.TryGetPreference(LoginKey, out string login) ? login : null;
        }

        public string GetUserId()
        {
            var userInfo = GetUserInfo();
            // The id comes from the stored user info, not from the login. Missing info or an empty
            // TenantUserId gives null; otherwise the Guid's default hyphenated form is returned.
            return userInfo == null || userInfo.TenantUserId == Guid.Empty ? null : userInfo.TenantUserId.ToString();
        }

        public UserInfoDto GetUserInfo()
        {
            return _localStorage.TryGetPreference(UserInfoKey, out UserInfoDto userInfo) ? userInfo : null;
        }

        public bool HasLogin()
        {
            // An empty stored string counts as no login, the same as a missing key.
            return !string.IsNullOrEmpty(GetLogin());
        }

        public bool InvalidateLogin()
        {
            // The non-short-circuit & removes the user info key even if removing the login fails;
            // the result is true only when both removals succeed.
            return _localStorage.TryRemovePreferencesKey(LoginKey) & _localStorage.TryRemovePreferencesKey(UserInfoKey);
        }

        public bool IsPinLocked()
        {
            return _localStorage.TryGetPreference(PinLockedKey, out bool locked) && locked;
        }

        public void SetCurrentPropertyId(Guid propertyId)
        {
            // The bool from the storage call is dropped here and in SetPinLocked, so callers
            // cannot see a failed write.
            _localStorage.TrySetPreference(CurrentPropertyKey, propertyId);
        }

        public void SetPinLocked(bool locked)
        {
            _localStorage.TrySetPreference(PinLockedKey, locked);
        }

        public bool TrySetLogin(string login)
        {
            // Null removes the key rather than storing JSON null, so HasLogin is false afterwards.
            return login == null ? _localStorage.TryRemovePreferencesKey(LoginKey) : _localStorage.TrySetPreference(LoginKey, login);
        }

        public bool TrySetUserInfo(UserInfoDto userInfo)
        {
            return userInfo == null ? _localStorage.TryRemovePreferencesKey(UserInfoKey) : _localStorage.TrySetPreference(UserInfoKey, userInfo);
        }
    }
}
