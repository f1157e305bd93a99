/*
 * Builds the request body that creates a one-time Butterfly keychain, nesting data, attributes and
 * relationships in the JSON:API-style shape that the Newtonsoft.Json attributes name. The caller
 * fills Attributes with a name, a starts_at/ends_at window and recipients. Relationships points
 * through Tenant to a tenant id/type pair. Type has no default, so it must be set before
 * serialization.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class ButterflyOneTimeKeychainAttributes
    {
        /// <summary>
        /// Start and end are plain strings, so their format is whatever the caller writes.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ends_at")]
        public string EndsAt { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Recipients starts empty, so a post with no recipients added serializes as an empty array
        /// rather than null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("recipients")]
        public List<string> Recipients { get; set; } = new List<string>();

        [Newtonsoft.Json.JsonProperty("starts_at")]
        public string StartsAt { get; set; }
    }

    public class ButterflyOneTimeKeychainData
    {
        [Newtonsoft.Json.JsonProperty("attributes")]
        public ButterflyOneTimeKeychainAttributes Attributes { get; set; }

        [Newtonsoft.Json.JsonProperty("relationships")]
        public ButterflyOneTimeKeychainRelationships Relationships { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }
    }

    public class ButterflyOneTimeKeychainPost
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public ButterflyOneTimeKeychainData Data { get; set; }
    }

    public class ButterflyOneTimeKeychainRelationships
    {
        [Newtonsoft.Json.JsonProperty("tenant")]
        public ButterflyOneTimeKeychainTenant Tenant { get; set; }
    }

    public class ButterflyOneTimeKeychainTenant
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public ButterflyOneTimeKeychainTenantData Data { get; set; }
    }
    public class ButterflyOneTimeKeychainTenantData
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }
    }

}
