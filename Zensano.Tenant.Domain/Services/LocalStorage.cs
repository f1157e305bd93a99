/*
 * Stores app values on the device through Xamarin.Essentials. Preferences hold any type as a JSON
 * string written by Newtonsoft.Json. SecureStorage holds strings, which are read back raw for
 * string and as JSON for other types. Each Try method catches exceptions and reports failure
 * through its result, and ClearAll wipes both stores.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Zensano.Data.Storage;

namespace Zensano.Tenant.Domain.Services
{
    /// <summary>
    /// Keeps values on the device: preferences as JSON in Xamarin.Essentials Preferences, secrets in SecureStorage.
    /// </summary>
    public class LocalStorage : ILocalStorage
    {
        public void ClearAll()
        {
            Preferences.Clear();
            SecureStorage.RemoveAll();
        }

        public bool ContainsPreferencesKey(string key)
        {
            return Preferences.ContainsKey(key);
        }

        public bool TryGetPreference<T>(string key, out T value)
        {
            // Set before anything can fail, so every false path leaves value at its default.
            value = default;

            try
            {
                // A missing key returns null and counts as not found. A stored JSON "null"
                // deserializes to default but still returns true.
                var json = Preferences.Get(key, null);
                if (json == null)
                    return false;

                value = JsonConvert.DeserializeObject<T>(json);
                return true;
            }
            catch (Exception)
            {
                // A JSON or type error lands here, with value still at its default.
                return false;
            }
        }

        public async Task<(bool, T)> TryGetSecure<T>(string key)
        {
            try
            {
                var stored = await SecureStorage.GetAsync(key);
                if (stored == null)
                    return (false, default);

                // Strings come back exactly as stored, since plain text is not valid JSON. Other
                // types must have been saved as JSON, because TrySetSecure only takes strings.
                return (true, typeof(T) == typeof(string) ? (T)(object)stored : JsonConvert.DeserializeObject<T>(stored));
            }
            catch (Exception)
            {
                return (false, default);
            }
        }

        public bool TryRemovePreferencesKey(string key)
        {
            try
            {
                // True means only that the call did not throw, not that the key existed.
                Preferences.Remove(key);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool TrySetPreference<T>(string key, T value)
        {
            try
            {
                // Every type is stored as JSON, strings included, so a string is kept with its
                // quotes and must be read back through TryGetPreference.
                Preferences.Set(key, JsonConvert.SerializeObject(value));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> TrySetSecure(string key, string value)
        {
            try
            {
                await SecureStorage.SetAsync(key, value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
