/*
 * Loads the user's properties and shows an error toast when the list is null, empty, or has any
 * property without units. The data is returned in every case.
 */
using Zensano.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain.Services
{
    public class PropertyService : BaseCommunicationService, IPropertyService
    {
        private readonly string _propertyRoute = "mobile/tenant-app/property";
        private readonly IHttpService _httpService;
        private readonly IToastProvider _toastProvider;

        public PropertyService(IHttpService httpService, IToastProvider toastProvider)
        {
            _httpService = httpService;
            _toastProvider = toastProvider;
        }

        public async Task<List<PropertyDto>> GetUserPropertiesAsync()
        {
            var response = await _httpService.GetAsync<List<PropertyDto>>(_propertyRoute, HttpStatusCode.OK);
            var properties = GetResponseData(response);

            // This is the fallback sanity check
            var containsInvalidData = properties == null || !properties.Any();
            if (!containsInvalidData)
            {
                foreach (var property in properties)
                {
                    // Null Units is replaced with an empty list, so callers can enumerate Units
                    // without a null check; that property is then flagged invalid by the check
                    // below.
                    if (property.Units == null)
                    {
                        property.Units = new List<UnitDto>();
                    }

                    if (!property.Units.Any())
                    {
                        // One property without units is enough: given two properties, one with
                        // units and one with null Units, the second gets an empty list, the flag
                        // is set and the toast is shown, yet both are returned.
                        containsInvalidData = true;
                    }
                }
            }

            if (containsInvalidData)
            {
                await _toastProvider.ShowErrorToastAsync(null, appendSupportContactInfo: false, responseType: default(Zensano.Data.Enum.InvalidReturnedData));
            }

            return properties;
        }
    }
}
