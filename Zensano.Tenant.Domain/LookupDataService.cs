/*
 * Loads lookup lists from the server and derives each endpoint from the lookup type's class name.
 */
using Zensano.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain
{
    public class LookupDataService : ILookupDataService
    {
        private readonly string lookupUrl = "mobile/tenant-app/lookup/";

        private readonly IHttpService _httpService;
        public LookupDataService(IHttpService httpService)
        {
            _httpService = httpService;
        }
        /// <summary>
        /// Returns a list only for a successful reply. A failed call gives null, and so does a
        /// success with no data.
        /// </summary>
        public async Task<List<T>> GetLookupDataAsync<T>() where T : BaseLookup
        {
            var url = GetRelativeUrlFromType<T>();
            var response = await _httpService.GetAsync<IEnumerable<T>>(url, HttpStatusCode.OK);
            if (response?.IsSuccessful == true)
            {
                return response.Data?.ToList();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Turns the type name into a kebab-case segment. UnitTypeLookup is cut to UnitType, a
        /// hyphen goes before each later capital and every letter is lowered, giving
        /// "mobile/tenant-app/lookup/unit-type". The last six characters are cut whether or not
        /// they spell Lookup, and a shorter name throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetRelativeUrlFromType<T>()
        {
            var typeName = typeof(T).Name;
            var stringBuilder = new StringBuilder();
            var isFirstChar = true;
            
            // Remove "Lookup" from the end of the class name.
            var typeNameWithoutLookup = typeName.Substring(0, typeName.Length - "Lookup".Length);
            
            foreach (var c in typeNameWithoutLookup)
            {
                if (!isFirstChar && Char.IsUpper(c))
                {
                    stringBuilder.Append('-');
                }

                stringBuilder.Append(Char.ToLower(c));
                isFirstChar = false;
            }
            return $"{lookupUrl}{stringBuilder.ToString()}";
        }
    }
}
