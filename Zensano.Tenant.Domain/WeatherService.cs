/*
 * Fetches weather data from an external API and caches the latest result and its fetch time in
 * local storage. GetWeatherAPIDataAsync tries sources in order: a cache entry less than 60 minutes
 * old, the current property's city, the device location when permission is granted, and finally a
 * fixed default city. Each step's exceptions are swallowed so the next step runs. Every live fetch
 * goes through ReturnDataByQuery, which rewrites the cache, so a later call within the hour reads
 * from storage.
 */
using Zensano.Data;
using Zensano.Data.Storage;
using System;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain
{
    public class WeatherService : IWeatherService
    {
        static string _apiKey => ApplicationSettings.WeatherApiKey;
        static string _weatherEndpoint => ApplicationSettings.WeatherApiUrl;

        const string _weatherForecastDataKey = "WeatherForecastData";
        const string _weatherForecastTimeKey = "WeatherForecastTime";

        /// <summary>
        /// Last-resort city when no cache, property city or location can be used.
        /// </summary>
        private readonly string _defaultCityName = "New York";

        private readonly IHttpService _httpService;
        private readonly ILocalStorage _localStorage;
        private readonly ILocationService _locationService;
        private readonly ILookupPropertyService _lookupPropertyService;
        private readonly Common.IPermissionService _permissionService;
        private readonly IPropertyService _propertyService;

        public WeatherService(IHttpService httpService, ILocalStorage localStorage, ILocationService locationService, Common.IPermissionService permissionService, IPropertyService propertyService, ILookupPropertyService lookupPropertyService)
        {
            _httpService = httpService;
            _localStorage = localStorage;
            _locationService = locationService;
            _locationService = locationService;
            _permissionService = permissionService;
            _propertyService = propertyService;
            _lookupPropertyService = lookupPropertyService;
        }

        /// <summary>
        /// The query is appended straight to the endpoint. The payload and the current time are
        /// stored as a pair, and that time is what the one-hour freshness check later reads.
        /// </summary>
        private async Task<WeatherAPIDataDto> ReturnDataByQuery(string queryParams)
        {
            var result = await _httpService.GetExternalApiAsync<WeatherAPIDataDto>(_weatherEndpoint + queryParams);
            _localStorage.TrySetPreference(_weatherForecastDataKey, result.Data);
            // The time is stored as a culture-formatted string and read back with DateTime.Parse.
            _localStorage.TrySetPreference(_weatherForecastTimeKey, DateTime.Now.ToString());

            return result.Data;
        }


        public async Task<WeatherAPIDataDto> GetWeatherAPIDataAsync()
        {
            try
            {
                // A missing cache entry throws from the storage getters, and the catch moves on to
                // the next source.
                var storedTime = await GetWeatherForecastStoredTimeAsync();
                if ((DateTime.Now - storedTime).TotalMinutes < 60)
                {
                    return await GetWeatherForecastFromStorageAsync();
                }
            }
            catch (Exception)
            {
            }

            try
            {
                var property = _lookupPropertyService.GetCurrentProperty();
                if (property == null)
                {
                    // When no property is selected, the first of the user's properties becomes the
                    // default. An empty or null list throws or leaves no city, which moves on to
                    // the location step.
                    var properties = await _propertyService.GetUserPropertiesAsync();
                    _lookupPropertyService.SetDefaultProperty(properties?[0]);
                    property = _lookupPropertyService.GetCurrentProperty();
                }
                // A city lookup that completes returns its data as is. Only an exception or a
                // missing city leads to the location step.
                if (!string.IsNullOrEmpty(property?.City))
                {
                    return await GetWeatherByCityNameAsync(property?.City);
                }
            }
            catch (Exception)
            {
            }


            try
            {
                if (await _permissionService.IsLocationServiceGrantedAsync())
                {
                    var location = await _locationService.GetLocationAsync();

                    return await GetWeatherByLocationAsync(location.Latitude, location.Longitude);
                }
            }
            catch (Exception)
            {
            }

            try
            {
                return await GetWeatherByCityNameAsync(_defaultCityName);
            }
            catch (Exception)
            {
            }

            return null;
        }

        public async Task<WeatherAPIDataDto> GetWeatherByCityNameAsync(string cityName)
        {
            // The city is inserted as given, e.g. "?q=New York&key=...".
            string query = $"?q={cityName}&key={_apiKey}";
            return await ReturnDataByQuery(query);
        }

        public async Task<WeatherAPIDataDto> GetWeatherByLocationAsync(double latitude, double longitute)
        {
            // Coordinates go into the same q parameter as "latitude,longitude", e.g.
            // "?q=40.7,-74.0&key=...".
            string query = $"?q={latitude},{longitute}&key={_apiKey}";
            return await ReturnDataByQuery(query);
        }

        /// <summary>
        /// Completes synchronously. It throws instead of returning null when nothing is stored,
        /// which GetWeatherAPIDataAsync relies on to skip the cache.
        /// </summary>
        public Task<WeatherAPIDataDto> GetWeatherForecastFromStorageAsync()
        {
            if (_localStorage.TryGetPreference<WeatherAPIDataDto>(_weatherForecastDataKey, out var data))
            {
                return Task.FromResult(data);
            }

            throw new Exception("No Wheather forecast stored data!");
        }

        /// <summary>
        /// Throws when no time is stored. DateTime.Parse can also throw on an unreadable value, and
        /// either failure makes the caller fetch fresh data.
        /// </summary>
        public Task<DateTime> GetWeatherForecastStoredTimeAsync()
        {
            if (_localStorage.TryGetPreference<string>(_weatherForecastTimeKey, out var time))
            {
                return Task.FromResult(DateTime.Parse(time));
            }

            throw new Exception("No Wheather forecast stored data!");
        }
    }
}
