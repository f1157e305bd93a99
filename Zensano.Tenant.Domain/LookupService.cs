/*
 * Serves lookup lists from a preferences cache keyed "Lookup_" plus the type name, such as
 * Lookup_UnitTypeLookup. It fetches from ILookupDataService when the cache is empty.
 * InitializeLookupAsync forces a refresh by dropping the entry first.
 */
using Zensano.Data;
using Zensano.Data.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain
{
    public class LookupService : ILookupService
    {
        private readonly ILocalStorage _localStorage;
        private readonly ILookupDataService _lookupDataService;

        private string GetCacheKey<T>()
        {
            return GetCacheKey(typeof(T));
        }

        private string GetCacheKey(Type type)
        {
            return $"Lookup_{type.Name}";
        }

        public LookupService(ILocalStorage localStorage, ILookupDataService lookupDataService)
        {
            _localStorage = localStorage;
            _lookupDataService = lookupDataService;
        }

        public async Task<IEnumerable<T>> GetLookupAsync<T>() where T : BaseLookup
        {
            var cacheKey = GetCacheKey<T>();

            // A cached list counts only when it holds at least one item; an empty or null list
            // falls through to the server.
            if (_localStorage.TryGetPreference<List<T>>(cacheKey, out List<T> lookup)
                && lookup?.Any() == true)
            {
                return lookup;
            }

            var updatedLookup = await _lookupDataService.GetLookupDataAsync<T>();
            // If the server returns nothing, lookup keeps what the cache held, possibly empty or
            // null, and that value is still written back below.
            if (updatedLookup?.Any() == true)
            {
                lookup = updatedLookup;
            }

            if (_localStorage.ContainsPreferencesKey(cacheKey))
            {
                 _localStorage.TryRemovePreferencesKey(cacheKey);
            }

            _localStorage.TrySetPreference(cacheKey, lookup);

            return lookup;
        }

        public async Task InitializeLookupAsync<T>() where T : BaseLookup
        {
            var cacheKey = GetCacheKey<T>();

            // The entry is dropped before fetching, so a failed fetch leaves nothing cached and
            // the next GetLookupAsync goes to the server.
            if (_localStorage.ContainsPreferencesKey(cacheKey))
            {
                _localStorage.TryRemovePreferencesKey(cacheKey);
            }

            var updatedLookup = await _lookupDataService.GetLookupDataAsync<T>();

            // An empty list is stored, while null is not.
            if (updatedLookup != null)
            {
                _localStorage.TrySetPreference(cacheKey, updatedLookup);
            }
        }
    }
}
