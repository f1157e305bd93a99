using System;

namespace Zensano.Data
{
    /// <summary>
    /// The addresses the app talks to. The start fills them from the environment before the container is built;
    /// each default points at the backend stand-in on this machine.
    /// </summary>
    public static class ApplicationSettings
    {
        /// <summary>
        /// Read once, when the class is first used; later environment changes are not seen, but the
        /// setters can still replace a value.
        /// </summary>
        public static string ApiUrl { get; set; } = FromEnvironment("ZENSANO_API_URL", "http://127.0.0.1:5080/");

        public static string PushNotificationTopicSuffix { get; set; } = FromEnvironment("ZENSANO_PUSH_TOPIC_SUFFIX", "resident");

        public static string WeatherApiUrl { get; set; } = FromEnvironment("ZENSANO_WEATHER_URL", "http://127.0.0.1:5080/v1/current.json");

        public static string WeatherApiKey { get; set; } = FromEnvironment("ZENSANO_WEATHER_KEY", "YOUR_WEATHERAPI_KEY");

        public static string RentPaymentSignOnUrl { get; set; } = FromEnvironment("ZENSANO_RENTPAYMENT_URL", "http://127.0.0.1:5080/rest/v1/proxysignon");

        public static string RentPaymentPortalUrl { get; set; } = FromEnvironment("ZENSANO_RENTPAYMENT_PORTAL_URL", "http://127.0.0.1:5080/");

        public static string FreshserviceTicketsUrl { get; set; } = FromEnvironment("ZENSANO_FRESHSERVICE_URL", "http://127.0.0.1:5080/api/v2/tickets");

        public static string FreshserviceGroupId { get; set; } = FromEnvironment("ZENSANO_FRESHSERVICE_GROUP_ID", "0");

        private static string FromEnvironment(string name, string defaultValue)
        {
            var value = Environment.GetEnvironmentVariable(name);
            // An unset, empty or whitespace-only variable falls back to the default; any other
            // value is used untrimmed.
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
        }
    }
}
