/*
 * Declares the property and lookup contracts. IPropertyService fetches the user's properties.
 * ILookupPropertyService holds them and the selected property, with flags for features enabled on
 * it. The two lookup interfaces load reference data whose type derives from BaseLookup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zensano.Data;

namespace Zensano.Tenant.Domain
{
    public interface IPropertyService
    {
        Task<List<PropertyDto>> GetUserPropertiesAsync();
    }

    public interface ILookupPropertyService
    {
        void Clear();

        PropertyDto GetCurrentProperty();

        List<PropertyDto> GetProperties();

        bool GetPropertyIsButterflyMXEnabled();

        bool GetPropertyIsRbcEventEnabled();

        bool GetPropertyIsTenantParkingEnabled();

        Guid? GetSelectedPropertyId();

        List<PropertyDto> GetUserProperties();

        void SetDefaultProperty(PropertyDto pdto);

        void SetUserProperties(List<PropertyDto> properties);

        bool TrySetProperties(List<PropertyDto> properties);
    }

    public interface ILookupDataService
    {
        Task<List<T>> GetLookupDataAsync<T>() where T : BaseLookup;
    }

    public interface ILookupService
    {
        Task<IEnumerable<T>> GetLookupAsync<T>() where T : BaseLookup;

        Task InitializeLookupAsync<T>() where T : BaseLookup;
    }
}
