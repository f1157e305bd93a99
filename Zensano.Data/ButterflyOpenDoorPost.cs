/*
 * Builds the request body for an open-door call. It is a DataItem with free-form attributes, a
 * type that defaults to open_door, and relationships that name a panel and a unit by type and id.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class ButterflyOpenDoorPost
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public DataItem Data { get; set; }
    }

    public class DataItem
    {
        /// <summary>
        /// A dictionary lets any set of attribute keys be sent. Each entry becomes one JSON member,
        /// written according to its value's runtime type.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("attributes")]
        public Dictionary<string, object> Attributes { get; set; }

        [Newtonsoft.Json.JsonProperty("relationships")]
        public OpenDoorRelationships Relationships { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; } = "open_door";
    }

    public class OpenDoorRelationships
    {
        /// <summary>
        /// Panel and Unit share the DataInfo shape, so each is written as a data object holding a
        /// type and an id.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("panel")]
        public Panel Panel { get; set; }

        [Newtonsoft.Json.JsonProperty("unit")]
        public Unit Unit { get; set; }
    }

    public class Panel
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public DataInfo Data { get; set; }
    }

    public class Unit
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public DataInfo Data { get; set; }
    }

    public class DataInfo
    {
        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }
    }
}
