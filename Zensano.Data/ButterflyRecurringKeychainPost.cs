/*
 * Builds the request body that creates a recurring Butterfly keychain. It uses the same data,
 * relationships and tenant nesting as the one-time post but a different schedule. Instead of one
 * starts_at/ends_at window, it sends a start_date/end_date range, a daily time_from/time_to window
 * and a list of weekdays. Type has no default and must be set by the caller, and the tenant is
 * referenced by a string id and type.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class ButterflyRecurringKeychainAttributes
    {
        [Newtonsoft.Json.JsonProperty("end_date")]
        public string EndDate { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Recipients and Weekdays both start as empty lists, so either one left unfilled
        /// serializes as an empty array instead of null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("recipients")]
        public List<string> Recipients { get; set; } = new List<string>();

        [Newtonsoft.Json.JsonProperty("start_date")]
        public string StartDate { get; set; }

        /// <summary>
        /// The daily window is sent as plain strings, and whoever fills them sets their format and
        /// order.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("time_from")]
        public string TimeFrom { get; set; }

        [Newtonsoft.Json.JsonProperty("time_to")]
        public string TimeTo { get; set; }

        [Newtonsoft.Json.JsonProperty("weekdays")]
        public List<string> Weekdays { get; set; } = new List<string>();
    }

    public class ButterflyRecurringKeychainData
    {
        [Newtonsoft.Json.JsonProperty("attributes")]
        public ButterflyRecurringKeychainAttributes Attributes { get; set; }

        [Newtonsoft.Json.JsonProperty("relationships")]
        public ButterflyRecurringKeychainRelationships Relationships { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }
    }

    public class ButterflyRecurringKeychainPost
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public ButterflyRecurringKeychainData Data { get; set; }
    }

    public class ButterflyRecurringKeychainRelationships
    {
        [Newtonsoft.Json.JsonProperty("tenant")]
        public ButterflyRecurringKeychainTenant Tenant { get; set; }
    }

    public class ButterflyRecurringKeychainTenant
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public ButterflyRecurringKeychainTenantData Data { get; set; }
    }

    public class ButterflyRecurringKeychainTenantData
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }
    }
}
