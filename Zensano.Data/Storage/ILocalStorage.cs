/*
 * Plain preferences are read and written synchronously through Try methods that return a bool.
 * Secure values are asynchronous, come back as a (found, value) tuple, and are written only as
 * strings.
 */
using System.Threading.Tasks;

namespace Zensano.Data.Storage
{
    public interface ILocalStorage
    {
        void ClearAll();

        bool ContainsPreferencesKey(string key);

        bool TryGetPreference<T>(string key, out T value);

        Task<(bool, T)> TryGetSecure<T>(string key);

        bool TryRemovePreferencesKey(string key);

        bool TrySetPreference<T>(string key, T value);

        Task<bool> TrySetSecure(string key, string value);
    }
}
