/*
 * Keeps in local storage a flag recording that when-in-use location permission has been set.
 */
using Zensano.Data.Storage;

namespace Zensano.Tenant.Domain.Services
{
    public class LocationSettings : ILocationSettings
    {
        private const string _locationWhenInUseKey = "Permission_Location_WhenInUse";
        private readonly ILocalStorage _localStorage;

        public LocationSettings(ILocalStorage localStorage)
        {
            _localStorage = localStorage;
        }

        public bool IsPermissionLocationWhenInUseSet()
        {
            // True only when the read succeeds and the stored value is true. A missing or
            // unreadable key gives false.
            return _localStorage.TryGetPreference<bool>(_locationWhenInUseKey, out var result) && result;
        }

        public bool TrySetIsPermissionLocationWhenInUseSet(bool isPermissionSet)
        {
            // Passes through the storage's own success flag.
            return _localStorage.TrySetPreference(_locationWhenInUseKey, isPermissionSet);
        }
    }
}
