/*
 * Reports a failed login to an external ticketing endpoint by posting a JSON ticket with the
 * user's entered name, phone, email and property name. The JSON is assembled by hand in an
 * interpolated string, so every user value passes through JsonText. Values placed in the HTML
 * description are HTML-encoded first by HtmlJsonText. The endpoint address, authorization header
 * value and group id come from constants. Any exception, including a network failure, turns into
 * false.
 */
using Zensano.Data;
using Zensano.Tenant.Domain.Constants;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain
{
    public class FreshTicketService : IFreshTicketService
    {
        public async Task<bool> AddTicketAsync(InvalidUserLoginCredentials invalidUserLoginCredentials)
        {
            try
            {
                // Doubled braces and doubled quotes are the verbatim interpolated string's escapes
                // for literal JSON braces and quotes; priority, status and group id are written as
                // bare numbers.
                var description = $@"{{
""description"": ""User credentials:<br/>FirstName: {HtmlJsonText(invalidUserLoginCredentials.FirstName)}<br/>LastName: {HtmlJsonText(invalidUserLoginCredentials.LastName)}<br/>CellPhone: {HtmlJsonText(invalidUserLoginCredentials.CellPhone)}<br/>Email: {HtmlJsonText(invalidUserLoginCredentials.Email)}<br/>PropertyName: {HtmlJsonText(invalidUserLoginCredentials.PropertyName)}"",
""subject"": ""User Invalid Login {JsonText(invalidUserLoginCredentials.LastName)} ({JsonText(invalidUserLoginCredentials.CellPhone)})"",
""email"": ""{JsonText(invalidUserLoginCredentials.Email)}"",
""priority"": 1,
""status"": 2,
""group_id"": {FreshServiceConstants.ResidentWorkerGroupId}
    }}";

                var httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri(FreshServiceConstants.TicketsUri);
                httpClient.DefaultRequestHeaders.Add("Authorization", FreshServiceConstants.AuthorizationKey);
                var httpContent = new StringContent(description, Encoding.UTF8, "application/json");

                // Posting to an empty relative path sends the ticket to the base address itself;
                // only the success status is reported back.
                var httpMessage = await httpClient.PostAsync(string.Empty, httpContent);
                return httpMessage.IsSuccessStatusCode;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Encodes for HTML before escaping for JSON, so for example a&lt;b becomes a&amp;lt;b
        /// inside the description markup.
        /// </summary>
        private static string HtmlJsonText(string value)
        {
            return JsonText(WebUtility.HtmlEncode(value));
        }

        private static string JsonText(string value)
        {
            // Null becomes an empty string, so the JSON field stays present but blank.
            if (value == null)
            {
                return string.Empty;
            }

            var builder = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                switch (c)
                {
                    case '"':
                        builder.Append("\\\"");
                        break;
                    case '\\':
                        builder.Append("\\\\");
                        break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            return builder.ToString();
        }
    }
}
