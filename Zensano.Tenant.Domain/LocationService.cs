/*
 * Gets the device location, preferring the last known fix and otherwise asking for a fresh one. It
 * also requests the when-in-use location permission and records in the location settings that the
 * request was made.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Zensano.Tenant.Domain
{
    public class LocationService : ILocationService
    {
        readonly Services.ILocationSettings _locationSettings;

        public LocationService(Services.ILocationSettings locationSettings)
        {
            _locationSettings = locationSettings;
        }

        public async Task<Location> GetLocationAsync()
        {
            try
            {
                var location = new Location();

                // Both lookups run on the main thread through Device.InvokeOnMainThreadAsync.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    location = await Geolocation.GetLastKnownLocationAsync();

                    if (location == null)
                    {
                        // Reached only when no cached fix exists; it asks for medium accuracy with
                        // a 5 second limit.
                        location = await Geolocation.GetLocationAsync(new GeolocationRequest
                        {
                            DesiredAccuracy = GeolocationAccuracy.Medium,
                            Timeout = TimeSpan.FromSeconds(5)
                        });
                    }
                });

                return location;

            }catch(Exception)
            {
                
            }
            // Any exception gives null here, and null from both lookups is returned as well.
            return null;
        }

        public async Task<PermissionStatus> UpdateLocationPermissionAsync()
        {
            // The flag is recorded before the prompt, whatever the user answers.
            _locationSettings.TrySetIsPermissionLocationWhenInUseSet(true);
            return await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
        }
    }
}
