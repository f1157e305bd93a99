/*
 * Reads rent data from the tenant rent API and builds sign-on parameters for an external rent
 * payment portal. FindRentTransactionListAsync fetches transactions and groups them into the
 * latest month plus older payment and charge groups. GetRentPaymentUrlAsync first probes the
 * portal host, then posts an XML entry list with basic authentication to the configured sign-on
 * URL and joins the returned values. Internal calls use the injected HTTP service with paths from
 * CompileApiPath. The sign-on call uses its own HttpClient and CompileExternalApiUrl.
 */
using Zensano.Data;
using Zensano.Tenant.Domain.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Zensano.Tenant.Domain
{
    public class RentService : BaseCommunicationService, IRentService
    {
        private readonly string _apiSubpath = "mobile/tenant-app/rent";
        private readonly string _mriApiSubpath = "mri/payments"; 
        /// <summary>
        /// Read from application settings when the service is constructed, so a later change to
        /// RentPaymentSignOnUrl does not reach an existing instance.
        /// </summary>
        private readonly string _externalApiPath = ApplicationSettings.RentPaymentSignOnUrl;
        private readonly IHostConnectivityUtil _hostConnectivityUtil;
        private readonly IHttpService _httpService;
        private readonly IUrlQueryStringService _urlQueryStringService;

        private string CompileApiPath(string relativeUrl)
        {
            if (!string.IsNullOrEmpty(relativeUrl))
            {
                return $"{_apiSubpath}/{relativeUrl}";
            }

            return $"{_apiSubpath}";
        }

        private string CompileExternalApiUrl(string relativeUrl)
        {
            if (!string.IsNullOrEmpty(relativeUrl))
            {
                return $"{_externalApiPath}/{relativeUrl}";
            }

            return $"{_externalApiPath}";
        }

        /// <summary>
        /// Takes host and port from the portal URL and asks the connectivity helper whether the
        /// host is reachable, with a timeout value of 5. When the URL has no explicit port, Uri
        /// reports the scheme default, such as 443 for https.
        /// </summary>
        private async Task<bool> IsRentPaymentPortalAccessible()
        {
            var host = new Uri(ApplicationSettings.RentPaymentPortalUrl).Host;
            var portNumber = new Uri(ApplicationSettings.RentPaymentPortalUrl).Port;
            var connectionTimeout = 5;
            return await _hostConnectivityUtil.IsRemoteHostReachableAsync(host, portNumber, connectionTimeout);
        }

        public RentService(IHttpService httpService, IUrlQueryStringService urlQueryStringService, IHostConnectivityUtil hostConnectivityUtil)
        {
            this._httpService = httpService;
            this._urlQueryStringService = urlQueryStringService;
            this._hostConnectivityUtil = hostConnectivityUtil;
        }

        public async Task<RentTransactionList> FindRentTransactionListAsync(int months)
        {
            // Requests up to 1000 transactions, newest first, starting the given number of months
            // before today. For months 3, startDate is today minus three months in yyyy-MM-dd
            // form.
            var url = _urlQueryStringService.GetUrlWithCustomParams("transactions", pageSize: 1000, orderByProperties: new Dictionary<string, string>{
                { "date", "desc"}
            }, customParams: new Dictionary<string, string>
            {
                { "startDate", DateTime.Today.AddMonths(-1 * months).ToString("yyyy-MM-dd")}
            });

            var restResult = await _httpService.GetAsync<FindRentTransactionResponse>(CompileApiPath(url), HttpStatusCode.OK);
            var responseData = GetResponseData<FindRentTransactionResponse>(restResult);
            var rentTransactions = responseData?.Item ?? new List<RentTransactionDto>();
            var rentTransactionList = new RentTransactionList();

            // The code relies on the date-descending order from the request: First is taken as the
            // latest transaction, and its calendar month becomes ThisMonth.
            if (rentTransactions.Any())
            {
                RentTransactionDto latestRentTransaction = rentTransactions.First();
                DateTime latestMonthStart = new DateTime(latestRentTransaction.Date.Year, latestRentTransaction.Date.Month, 1);
                DateTime latestMonthEnd = latestMonthStart.AddMonths(1);
                // Uses a half-open range, so a transaction dated on the first day of the following
                // month is excluded.
                var thisMonthTransactionList = rentTransactions.Where(p => p.Date >= latestMonthStart && p.Date < latestMonthEnd).ToList();

                rentTransactionList.ThisMonth = new RentTransactionGroup(
                    new RentDate(latestMonthStart.Year, latestMonthStart.Month),
                    thisMonthTransactionList);

                var groupedRentTransactions = new List<RentTransactionGroup>();

                // Older payments are not merged: each nonzero payment before the latest month
                // becomes its own one-item group.
                var payments = rentTransactions.Where(p => p.Date < latestMonthStart && p.Payment != 0)
                    .Select(payment => new RentTransactionGroup(new RentDate(payment.Date.Year, payment.Date.Month), new[] { payment }));

                groupedRentTransactions.AddRange(payments);

                // Older charges are grouped by year and month, so two charges in the same earlier
                // month share one group. A transaction with both a nonzero payment and a nonzero
                // charge appears in a payment group and in a charge group.
                var charges = rentTransactions.Where(p => p.Date < latestMonthStart && p.Charge != 0)
                  .GroupBy(m => new { m.Date.Year, m.Date.Month }, (key, group) => new RentTransactionGroup(new RentDate(key.Year, key.Month), group));

                groupedRentTransactions.AddRange(charges);

                // The cut-off counts back from the start of the latest transaction month, not from
                // today. With months 3, only groups whose GroupedDate is three months before that
                // start or later are kept, newest first.
                var cutOffDate = latestMonthStart.AddMonths(-months);

                rentTransactionList.GroupedRentTransactions = groupedRentTransactions.OrderByDescending(p => p.GroupedDate).Where(p => p.GroupedDate >= cutOffDate);
            }

            return rentTransactionList;
        }

        public async Task<RentInfo> GetRentInfoAsync()
        {
            var url = CompileApiPath($"info");
            var restResult = await _httpService.GetAsync<RentInfo>(url, HttpStatusCode.OK);
            // Null signals a failed request; GetTenantBalanceAsync follows the same pattern.
            return restResult.IsSuccessful ? restResult.Data : null;
        }

        public async Task<TenantBalanceRest> GetTenantBalanceAsync()
        {
            var url = CompileApiPath($"balances");
            var restResult = await _httpService.GetAsync<TenantBalanceRest>(url, HttpStatusCode.OK);
            return restResult.IsSuccessful ? restResult.Data : null;
        }

        public async Task<string> GetRentPaymentUrlAsync(RentInfo parameters)
        {
            var isPortalAccessible = await IsRentPaymentPortalAccessible();

            // An unreachable portal returns null before any credentials are sent.
            if(!isPortalAccessible)
            {
                return null;
            }

            var externalAccountError = string.Empty;
            var entries = new Dictionary<string, string>();
            try
            {
                entries.Add("community_type", parameters.CommunityType);
                entries.Add("account_id", parameters.PropertyExternalId);
                entries.Add("resident_id", parameters.TenantExternalId);
                entries.Add("first_name", parameters.FirstName);
                entries.Add("last_name", parameters.LastName);
                entries.Add("return_url", parameters.ReturnUrl);

                // The amount is converted to whole cents and truncated, so 12.345 becomes 1234.
                if (parameters.AmountToPay != null) { entries.Add("payment_amount", ((long)(parameters.AmountToPay * 100)).ToString()); }

                // Builds parameters, then entries, then one entry element per dictionary item,
                // each with a key child and a value child.
                var requestContent = new XElement(XName.Get("parameters"), 
                                                    new XElement(XName.Get("entries"), entries.Select(p =>
                                                                                                            new XElement(XName.Get("entry"),
                                                                                                                        new XElement(XName.Get("key"), p.Key),
                                                                                                                        new XElement(XName.Get("value"), p.Value)))));
             
                HttpClient client = new HttpClient();
                //Basic authentication using rent payment username and password
                var authorizationHeader = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{parameters.RentPaymentUsername}:{parameters.RentPaymentPassword}"));
                client.DefaultRequestHeaders.Add("Authorization", $"Basic {authorizationHeader}");

                var content = new StringContent(requestContent.ToString(), Encoding.UTF8, "application/xml");
                // An empty relative part posts to the configured sign-on URL itself, with no
                // trailing slash.
                var result = await client.PostAsync(CompileExternalApiUrl(string.Empty), content);
                var resultContent = await result.Content.ReadAsStringAsync();
                
                if (resultContent.Contains("error"))
                {
                    // The message is taken from the text after the element that follows the first
                    // xmlns= occurrence. It is added to entries so that the crash report carries
                    // it if parsing below throws.
                    externalAccountError = resultContent.Split(new string[] { "xmlns=" }, StringSplitOptions.None)[1].Split(new string[] { ">" }, StringSplitOptions.None)[1].Split('<')[0].Trim();
                    entries.Add("error", externalAccountError);
                }

                // Only the value elements are kept and joined with ampersands, and the keys are
                // dropped: values x and y give x&y.
                var resultParams = XElement.Parse(resultContent).Element(XName.Get("entries")).Elements().Select(p => p.Element(XName.Get("value")).Value);
                return string.Join("&", resultParams);
            }
            catch (Exception ex)
            {
                // Any failure, including malformed XML or missing elements, is reported to App
                // Center with the entries as properties. Null is returned, the same result as an
                // unreachable portal.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, entries);
                return null;
            }
        }
    }
}
