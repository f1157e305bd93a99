/*
 * Maps the JSON returned when a Butterfly keychain is created: the created resource under data and
 * related resources under included, in the same JSON:API-style layout as the keychain listing.
 * ResponseAttributes carries the keychain schedule, and ResponseIncludedAttributes carries per-key
 * delivery details such as pin, QR code link and SMS number. ResponseRelationships points through
 * ResponseVirtualKeys to id/type pairs. Timestamps and flags here are declared as strings, so
 * consumers convert them themselves.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class ButterflyKeychainCreationResponse
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public ResponseData Data { get; set; }

        [Newtonsoft.Json.JsonProperty("included")]
        public List<ResponseIncluded> Included { get; set; }
    }

    public class ResponseAttributes
    {
        /// <summary>
        /// AllowUnitAccess is declared as a string, so callers work with its text rather than a
        /// bool.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("allow_unit_access")]
        public string AllowUnitAccess { get; set; }

        [Newtonsoft.Json.JsonProperty("end_date")]
        public string EndDate { get; set; }

        [Newtonsoft.Json.JsonProperty("ends_at")]
        public string EndsAt { get; set; }

        [Newtonsoft.Json.JsonProperty("kind")]
        public string Kind { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("start_date")]
        public string StartDate { get; set; }

        [Newtonsoft.Json.JsonProperty("starts_at")]
        public string StartsAt { get; set; }

        [Newtonsoft.Json.JsonProperty("time_from")]
        public string TimeFrom { get; set; }

        [Newtonsoft.Json.JsonProperty("time_to")]
        public string TimeTo { get; set; }

        [Newtonsoft.Json.JsonProperty("weekdays")]
        public List<string> Weekdays { get; set; }
    }

    public class ResponseIncludedAttributes
    {
        [Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; }

        [Newtonsoft.Json.JsonProperty("instructions_url")]
        public string InstructionsUrl { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// This class reads the key one_time_key_used, while VirtualKeyAttributes reads
        /// one_time_key_used_at, so the two classes do not bind the same key.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("one_time_key_used")]
        public string OneTimeKeyUsed { get; set; }

        [Newtonsoft.Json.JsonProperty("pin")]
        public string Pin { get; set; }

        [Newtonsoft.Json.JsonProperty("qr_code_image_url")]
        public string QrCodeImageUrl { get; set; }

        [Newtonsoft.Json.JsonProperty("sent_at")]
        public string SentAt { get; set; }

        [Newtonsoft.Json.JsonProperty("sms_number")]
        public string SmsNumber { get; set; }

        [Newtonsoft.Json.JsonProperty("synced_with_remote_lock")]
        public string SyncedWithRemoteLock { get; set; }

        [Newtonsoft.Json.JsonProperty("used_at")]
        public string UsedAt { get; set; }

        /// <summary>
        /// Starting with an empty list means that an instance built in code, or a payload without
        /// weekdays, gives an empty list rather than null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("weekdays")]
        public List<string> Weekdays { get; set; } = new List<string>();
    }
    public class ResponseRelationships
    {
        [Newtonsoft.Json.JsonProperty("virtual_keys")]
        public ResponseVirtualKeys VirtualKeys { get; set; }
    }

    public class ResponseTenantData
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }
    }
    /// <summary>
    /// Virtual key identifiers are held as ResponseTenantData items, whose Id is a string.
    /// </summary>
    public class ResponseVirtualKeys
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public List<ResponseTenantData> Data { get; set; }
    }
}
