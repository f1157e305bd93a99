/*
 * Declares contracts for a ButterflyMX door access integration, weather data and device location.
 * The ButterflyMX contract covers the authorization URL and bearer token, tenant, device and
 * tenancy lookups, keychain create, list, detail and delete, and door opening. Several of its
 * members take the request body as a JSON string rather than a typed object. Weather can be
 * fetched by city, by coordinates or from storage together with its stored time.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zensano.Data;

namespace Zensano.Tenant.Domain
{
    public interface IButterflyMXService
    {
        void ClearSession();

        Task<ButterflyKeychainCreationResponse> CreateNewOneTimeKeychainAsync(string jsonKeychain);

        Task<ButterflyKeychainCreationResponse> CreateNewRecurringKeychainAsync(string jsonKeychain);

        Task<bool> DeleteKeychainAsync(string keychainId);

        Task<ButterflyAuthenticationUrlParameters> GetAuthorizationUri();

        Task<ButterflyBearerTokenInformation> GetBearerTokenAsync(string authenticationCode);

        Task<ButterflyDoorRelease> GetButterflyDoorReleaseDataAsync();

        Task<ButterflyTenant> GetButterflyTenantInfo();

        Task<List<ButterflyDevice>> GetDevices();

        Task<List<KeychainUserDetails>> GetKeychainDetailsAsync(string keychainId);

        Task<List<ButterflyKeychainData>> GetKeychainsAsync();

        Task<ButterflyTenanciesDevicesInfo> GetUserTenanciesAndDevices();

        Task<bool> OpenTheDoor(string jsonObj);

        Task<bool> PostKeychainDetailsAsync(ButterflyKeychainCreationResponse butterflyKeychainCreationResponse);
    }

    public interface IWeatherService
    {
        Task<WeatherAPIDataDto> GetWeatherAPIDataAsync();

        Task<WeatherAPIDataDto> GetWeatherByCityNameAsync(string cityName);

        Task<WeatherAPIDataDto> GetWeatherByLocationAsync(double latitude, double longitute);

        Task<WeatherAPIDataDto> GetWeatherForecastFromStorageAsync();

        Task<System.DateTime> GetWeatherForecastStoredTimeAsync();
    }

    public interface ILocationService
    {
        Task<Xamarin.Essentials.Location> GetLocationAsync();

        Task<Xamarin.Essentials.PermissionStatus> UpdateLocationPermissionAsync();
    }
}
