/*
 * Parses the JSON a bot message carries into a page to open, a hand-off flag and an optional
 * payload. TryParse returns false instead of throwing for blank text, text that is not a JSON
 * object, and bad values. It sets the out value only on success.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zensano.Data
{
    /// <summary>
    /// What the chat bot put in a message's AdditionalInformation: the page to offer, whether a person should take over, and the page's data.
    /// </summary>
    public class ChatbotResponseMessage
    {
        public object Entity { get; set; }

        public bool HumanAgent { get; set; }

        public ChatbotPageResult PageRedirection { get; set; }

        /// <summary>
        /// Keys are the C# property names taken through nameof, and JObject lookups are
        /// case-sensitive. A key such as "humanAgent" is therefore missed and read as false.
        /// </summary>
        public static bool TryParse(string additionalInformation, out ChatbotResponseMessage chatbotResponse)
        {
            chatbotResponse = null;

            if (string.IsNullOrWhiteSpace(additionalInformation))
                return false;

            try
            {
                var json = JObject.Parse(additionalInformation);
                var response = new ChatbotResponseMessage
                {
                    HumanAgent = json.Value<bool?>(nameof(HumanAgent)) ?? false,
                    PageRedirection = json[nameof(PageRedirection)]?.ToObject<ChatbotPageResult>() ?? ChatbotPageResult.None
                };

                // Entity is typed only for MaintenanceNewTicket. For any other page it is kept as
                // compact JSON text: {"x":1} becomes the string {"x":1}, and a JSON string "abc"
                // keeps its quotes. Callers must check which type they got.
                var entity = json[nameof(Entity)];
                if (entity != null && entity.Type != JTokenType.Null)
                {
                    response.Entity = response.PageRedirection == ChatbotPageResult.MaintenanceNewTicket
                        ? entity.ToObject<ChatbotResponseResidentialMaintenance>()
                        : (object)entity.ToString(Formatting.None);
                }

                chatbotResponse = response;
                return true;
            }
            catch (Exception ex) when (ex is JsonException || ex is ArgumentException || ex is InvalidCastException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Newtonsoft matches these property names case-insensitively when deserializing, unlike the
    /// key lookups in TryParse.
    /// </summary>
    public class ChatbotResponseResidentialMaintenance
    {
        public string Details { get; set; }

        public bool? IsAllowedToEnter { get; set; }

        public string MaintenanceProblemTypes { get; set; }

        public string PreferredAppointmentAbrv { get; set; }

        public string Subject { get; set; }

        public string Unit { get; set; }
    }

    /// <summary>
    /// None is what TryParse uses when PageRedirection is missing.
    /// </summary>
    public enum ChatbotPageResult
    {
        None,
        Account,
        ButterflyMx,
        Chat,
        Events,
        InstantPark,
        LanguageSettings,
        Lease,
        LeaseDocuments,
        Maintenance,
        MaintenanceNewTicket,
        Notifications,
        NotificationsChatTab,
        ParkingMyVehicles,
        ParkingPaymentDetails,
        Permissions,
        RentDetails,
        ResetPIN
    }
}
