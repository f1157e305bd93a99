/*
 * Newtonsoft.Json shapes for the Butterfly API and for a tenancy model built from it. Most
 * response types share one layout of data, id, type, attributes and relationships, each with its
 * own attribute and relationship types. ButterflyBearerRequestInfo has no JsonProperty, so its
 * lower-case property names go out as written, matching the OAuth 2 authorization-code token
 * request fields. The IncludedTenant types carry no JSON names and start with non-null members, so
 * code can fill them in place.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zensano.Data
{
    public class ButterflyAuthenticationUrlParameters
    {
        public string AccountUrl { get; set; }

        public string ApiUrl { get; set; }

        public string ClientId { get; set; }

        public string ReturnUrl { get; set; }

        public string Secret { get; set; }
    }

    public class ButterflyBearerRequestInfo
    {
        public string client_id { get; set; }

        public string client_secret { get; set; }

        public string code { get; set; }

        public string grant_type { get; set; }

        public string redirect_uri { get; set; }
    }

    /// <summary>
    /// CreatedAt and ExpiresIn are plain numbers, not dates, so any expiry time has to be computed
    /// from them; in OAuth, expires_in counts seconds.
    /// </summary>
    public class ButterflyBearerTokenInformation
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("created_at")]
        public long CreatedAt { get; set; }

        [JsonProperty("expires_in")]
        public long ExpiresIn { get; set; }
    }

    /// <summary>
    /// One resource object. Attributes and Relationships are typed per resource, and Type holds the
    /// resource type string; the next three classes follow the same layout.
    /// </summary>
    public class ButterflyTenantData
    {
        [JsonProperty("attributes")]
        public TenantAttributes Attributes { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("relationships")]
        public TenantRelationships Relationships { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }

    public class ButterflyTenanciesIncludedDetails
    {
        [JsonProperty("attributes")]
        public ButterflyTenanciesAttributes Attributes { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("relationships")]
        public ButterflyTenanciesRelationships Relationships { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }

    public class ButterflyKeychainData
    {
        [JsonProperty("attributes")]
        public Attributes Attributes { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("relationships")]
        public Relationships Relationships { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }

    public class ResponseData
    {
        [JsonProperty("attributes")]
        public ResponseAttributes Attributes { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("relationships")]
        public ResponseRelationships Relationships { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// An included resource; unlike ResponseData it has no relationships member.
    /// </summary>
    public class ResponseIncluded
    {
        [JsonProperty("attributes")]
        public ResponseIncludedAttributes Attributes { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Only the data array is read; Newtonsoft ignores other top-level members by default.
    /// </summary>
    public class ButterflyDevicesResponse
    {
        [JsonProperty("data")]
        public List<ButterflyDevice> Data { get; set; }
    }

    public class ButterflyDevice
    {
        [JsonProperty("attributes")]
        public ButterflyDeviceAttributes Attributes { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// unit_id is read from the resource object itself, beside attributes, not from inside
        /// them.
        /// </summary>
        [JsonProperty("unit_id")]
        public string UnitId { get; set; }
    }

    public class ButterflyDeviceAttributes
    {
        /// <summary>
        /// Name is the only device attribute kept; any other attribute fields are dropped when
        /// deserializing.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class ButterflyDoorRelease
    {
        [JsonProperty("data")]
        public List<ButterflyDoorReleaseData> Data { get; set; }
    }

    public class ButterflyDoorReleaseData
    {
        [JsonProperty("attributes")]
        public ButterflyDoorReleaseAttributes Attributes { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("relationships")]
        public ButterflyDoorReleaseRelationships Relationships { get; set; }
    }

    public class ButterflyDoorReleaseAttributes
    {
        /// <summary>
        /// Newtonsoft parses created_at into a DateTime; if the member is missing, the value stays
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Newtonsoft neither reads nor writes this property, so it stays null until code sets it
        /// after deserializing.
        /// </summary>
        [JsonIgnore]
        public string DeviceName { get; set; }

        [JsonProperty("door_release_type")]
        public string DoorReleaseType { get; set; }

        [JsonProperty("medium_url")]
        public string MediumUrl { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("thumbnail_url")]
        public string ThumbnailUrl { get; set; }
    }

    public class ButterflyDoorReleaseRelationships
    {
        /// <summary>
        /// The release points to its device through a relationship whose data is a DataInfo
        /// reference, not the device's own attributes.
        /// </summary>
        [JsonProperty("device")]
        public ButterflyDoorReleaseDevice Device { get; set; }
    }

    public class ButterflyDoorReleaseDevice
    {
        [JsonProperty("data")]
        public DataInfo Data { get; set; }
    }

    /// <summary>A resident's tenancy with the panels and keypads it may open (built on the phone from the included tenancies).</summary>
    public class ButterflyIncludedTenant
    {
        /// <summary>
        /// Starts non-null, as both lists below do, so a new tenant can be filled without null
        /// checks.
        /// </summary>
        public ButterflyIncludedTenantAttributes Attributes { get; set; } = new ButterflyIncludedTenantAttributes();

        public string Id { get; set; }

        public List<IncludedTenantKeypad> Keypads { get; set; } = new List<IncludedTenantKeypad>();

        public List<IncludedTenantPanel> Panels { get; set; } = new List<IncludedTenantPanel>();
    }

    public class ButterflyIncludedTenantAttributes
    {
        public string UnitId { get; set; }
    }

    public class IncludedTenantKeypad
    {
        public IncludedTenantKeypadAttributes Attributes { get; set; }

        public string Id { get; set; }
    }

    public class IncludedTenantKeypadAttributes
    {
        public string Name { get; set; }
    }

    public class IncludedTenantPanel
    {
        public IncludedTenantPanelAttributes Attributes { get; set; }

        public string Id { get; set; }
    }

    public class IncludedTenantPanelAttributes
    {
        public string Name { get; set; }
    }
}
