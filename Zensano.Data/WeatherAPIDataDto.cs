/*
 * Maps a weather JSON payload with Newtonsoft. The location and current objects bind to Location
 * and Current through JsonProperty names, and condition nests inside current. Most members are
 * public fields rather than properties, and Newtonsoft fills these as well. Temperatures come in
 * both Celsius and Fahrenheit, while times and the icon URL stay as strings.
 */
using Newtonsoft.Json;

namespace Zensano.Data
{
    public class WeatherAPIDataDto
    {
        [JsonProperty("location")]
        public Location LocationData { get; set; }

        [JsonProperty("current")]
        public Current WeatherData { get; set; }
    }

    public class Location
    {
        [JsonProperty("name")]
        public string Name;

        [JsonProperty("region")]
        public string Region;

        [JsonProperty("country")]
        public string Country;

        [JsonProperty("lat")]
        public double Latitude;

        [JsonProperty("lon")]
        public double Longitude;

        [JsonProperty("localtime")]
        public string Localtime;
    }

    public class Current
    {
        [JsonProperty("temp_c")]
        public double TemperatureCelsius;

        [JsonProperty("temp_f")]
        public double TemperatureFahrenheit;

        [JsonProperty("feelslike_c")]
        public double FeelsLikeCelsius;

        [JsonProperty("feelslike_f")]
        public double FeelsLikeFahrenheit;

        [JsonProperty("last_updated")]
        public string UdatedTime;

        [JsonProperty("condition")]
        public Condition WeatherCondition { get; set; }
    }

    public class Condition
    {
        [JsonProperty("text")]
        public string Name;

        [JsonProperty("icon")]
        public string IconURL;
    }

}
