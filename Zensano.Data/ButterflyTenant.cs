/*
 * Maps a Butterfly tenant document. ButterflyTenant wraps a ButterflyTenantData payload,
 * TenantAttributes holds profile and contact fields, and TenantRelationships leads through Tenants
 * to a list of Tenant id/type pairs. Newtonsoft.Json attributes bind each snake_case key to its
 * property, and the shown fields are all strings, image links included.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class ButterflyTenant
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public ButterflyTenantData Data { get; set; }
    }
    /// <summary>
    /// Tenant is only an identifier, made of an id and a type, both strings.
    /// </summary>
    public class Tenant
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }
    }    

    public class TenantAttributes
    {
        /// <summary>
        /// Phone and SMS numbers come from separate keys, so either one can be null while the other
        /// is filled. contact_preference is kept as raw text.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("contact_preference")]
        public string ContactPreference { get; set; }

        [Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; }

        [Newtonsoft.Json.JsonProperty("first_name")]
        public string FirstName { get; set; }

        [Newtonsoft.Json.JsonProperty("last_name")]
        public string LastName { get; set; }

        [Newtonsoft.Json.JsonProperty("medium_url")]
        public string MediumUrl { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }

        [Newtonsoft.Json.JsonProperty("sip_username")]
        public string SipUsername { get; set; }

        [Newtonsoft.Json.JsonProperty("sms_phone_number")]
        public string SmsPhoneNumber { get; set; }

        [Newtonsoft.Json.JsonProperty("thumb_url")]
        public string ThumbUrl { get; set; }
    }

    public class TenantRelationships
    {
        [Newtonsoft.Json.JsonProperty("tenants")]
        public Tenants Tenants { get; set; }
    }

    public class Tenants
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public List<Tenant> Data { get; set; }
    }
}
