/*
 * Appends query-string parameters to URLs without overwriting names the URL already carries. First
 * the existing parameter names are read from the URL. The requested pairs are then filtered
 * against them, with blank pairs removed, and the rest are joined after "?" or "&". Paging, embed
 * and sort values are folded into one dictionary and sent through the same path.
 * GetUrlWithCurrentPropertyParam adds the current property id taken from the user context.
 */
using Zensano.Data.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zensano.Tenant.Domain
{
    public class UrlQueryStringService : IUrlQueryStringService
    {
        private readonly IUserContext _userContext;

        /// <summary>
        /// Returns only the names from the part after the last "?", so "api/x?a=1&amp;b" gives
        /// ["a", "b"]. Values and blank names are dropped. A null, blank or "?"-less URL gives an
        /// empty list.
        /// </summary>
        private IEnumerable<string> GetCurrentQueryParamNames(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return new List<string>();
            }

            var parts = url.Split("?");
            if (parts.Length < 2)
            {
                return new List<string>();
            }

            var parameters = parts.Last();

            return parameters
                .Split("&")
                .Select(p => p.Split("=").FirstOrDefault())
                .Where(p => !string.IsNullOrWhiteSpace(p))
                .ToList();
        }

        private bool UrlParamExists(IEnumerable<string> currentParams, string paramName)
        {
            // A blank name is reported as existing, so callers never append it.
            if (string.IsNullOrWhiteSpace(paramName))
            {
                return true;
            }

            // Matching ignores case, so "pagesize" already present blocks "PageSize".
            return currentParams.Any(p => paramName.Equals(p, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Parameter names used by the paging overload and by GetUrlWithCurrentPropertyParam.
        /// </summary>
        public class KnownParams
        {
            public const string Embed = "Embed";
            public const string Page = "Page";
            public const string PageNumber = "PageNumber";
            public const string PageSize = "PageSize";
            public const string PropertyId = "PropertyId";
            public const string Rpp = "Rpp";
            public const string Sort = "Sort";
        }

        public UrlQueryStringService(IUserContext userContext)
        {
            _userContext = userContext;
        }

        public string GetUrlWithCurrentPropertyParam(string url)
        {
            var propId = _userContext.GetCurrentPropertyId();
            // Without a current property the URL is returned unchanged.
            if (propId != null)
            {
                return GetUrlWithCustomParams(url, new Dictionary<string, string> { { KnownParams.PropertyId, propId.ToString() } });
            }
            return url;
        }

        public string GetUrlWithCustomParams(string url, IDictionary<string, string> parameters)
        {
            var currentParams = GetCurrentQueryParamNames(url);

            // Keeps pairs whose key and value are both non-blank and whose trimmed key is not
            // already in the URL, then trims both parts. ToDictionary throws if two keys become
            // equal after trimming. A null dictionary yields no additions.
            var additionalParams = parameters?
                .Where(param => !string.IsNullOrWhiteSpace(param.Key) && !string.IsNullOrWhiteSpace(param.Value) && !UrlParamExists(currentParams, param.Key.Trim()))?
                .ToDictionary(param => param.Key.Trim(), param => param.Value.Trim()) ?? new Dictionary<string, string>();

            if (additionalParams.Any())
            {
                // Example: "api/x?Page=1" with {Page: "2", Rpp: "10"} becomes
                // "api/x?Page=1&Rpp=10". Keys and values are appended as given, only trimmed.
                string paramsDelimiter = url.Contains("?", StringComparison.InvariantCultureIgnoreCase) ? "&" : "?";
                return url + paramsDelimiter + string.Join("&", additionalParams.Select(kvp => kvp.Key + "=" + kvp.Value));
            }

            // no params added to existing ones, returning base url
            return url;
        }

        public string GetUrlWithCustomParams(string url, int? page, int? pageNumber, int? rpp, int? pageSize, IEnumerable<string> embeds, IDictionary<string, string> sort)
        {
            return GetUrlWithCustomParams(url, page, pageNumber, rpp, pageSize, embeds, sort, null);
        }

        public string GetUrlWithCustomParams(string url, int? page, int? pageNumber, int? rpp, int? pageSize, IEnumerable<string> embeds, IDictionary<string, string> sort, IDictionary<string, string> additionalParams)
        {
            // When the caller supplies a dictionary, the entries below are added to that same
            // instance. Add throws if it already holds any of these keys.
            var parameters = additionalParams ?? new Dictionary<string, string>();

            // Null numbers store null values, which the dictionary overload filters out, so only
            // supplied paging values reach the URL.
            parameters.Add(KnownParams.Page, page?.ToString());
            parameters.Add(KnownParams.PageNumber, pageNumber?.ToString());
            parameters.Add(KnownParams.Rpp, rpp?.ToString());
            parameters.Add(KnownParams.PageSize, pageSize?.ToString());

            var embedDelimiter = ",";
            // Non-blank embeds are trimmed and joined with commas, e.g. [" a", "", "b"] gives
            // Embed=a,b.
            var embedsValue = string.Join(embedDelimiter, embeds?.Where(em => !string.IsNullOrEmpty(em?.Trim()))?.Select(em => em.Trim()) ?? new List<string>());
            if (!string.IsNullOrEmpty(embedsValue))
            {
                parameters.Add(KnownParams.Embed, embedsValue);
            }


            var sortDelimiter = ",";
            // Each sort entry becomes "key|value" and the entries are joined with commas, e.g.
            // {Name: asc, Date: desc} gives Sort=Name|asc,Date|desc. Entries with an empty key or
            // value are skipped.
            var sortValue = string.Join(sortDelimiter, sort?.Where(s => !string.IsNullOrEmpty(s.Key) && !string.IsNullOrEmpty(s.Value))?.Select(s => s.Key + "|" + s.Value) ?? new List<string>());
            if (!string.IsNullOrEmpty(sortValue))
            {
                parameters.Add(KnownParams.Sort, sortValue);
            }

            return GetUrlWithCustomParams(url, parameters);
        }

    }

}
