/*
 * Maps a tenancy lookup where only the included array is read, as a list of
 * ButterflyTenanciesIncludedDetails. ButterflyTenanciesAttributes holds both unit and device
 * fields, including an NFC uuid. ButterflyTenanciesRelationships ties an entry to one unit
 * identifier and to a list of device identifiers, each an id/type pair of strings.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class ButterflyTenanciesDevicesInfo
    {
        [Newtonsoft.Json.JsonProperty("included")]
        public List<ButterflyTenanciesIncludedDetails> Included { get; set; }
    }

    public class ButterflyTenanciesAttributes
    {
        /// <summary>
        /// The JSON key label fills UnitName and the key name fills DeviceName, so the property
        /// names do not match the keys. To see what is read, go by the attribute strings.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("label")]
        public string UnitName { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string DeviceName { get; set; }

        [Newtonsoft.Json.JsonProperty("unit_id")]
        public string UnitId { get; set; }

        [Newtonsoft.Json.JsonProperty("nfc")]
        public ButterflyTenanciesNfc Nfc { get; set; }
    }

    public class ButterflyTenanciesNfc
    {
        [Newtonsoft.Json.JsonProperty("uuid")]
        public string Uuid { get; set; }
    }

    public class ButterflyTenanciesRelationships
    {
        /// <summary>
        /// unit is a single identifier while devices is a list, giving one unit and any number of
        /// devices per entry.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("unit")]
        public ButterflyTenanciesUnit Unit { get; set; }

        [Newtonsoft.Json.JsonProperty("devices")]
        public ButterflyTenanciesDevices Devices { get; set; }
    }

    public class ButterflyTenanciesUnit 
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public ButterflyTenanciesUnitData Data { get; set; }
    }

    public class ButterflyTenanciesUnitData
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }
    }

    public class ButterflyTenanciesDevices
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public List<ButterflyTenanciesDevicesData> Data { get; set; }
    }

    public class ButterflyTenanciesDevicesData
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }
    }
}
