/*
 * Keeps the selected default property and the user's property list in memory, and mirrors the list
 * into local preferences under "Properties". It keeps the user context's current property id in
 * step with the default property. SetDefaultProperty and Clear write that id, and
 * GetSelectedPropertyId re-syncs it whenever it is read.
 */
using System;
using System.Collections.Generic;
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Data.Storage;

namespace Zensano.Tenant.Domain
{
    public class LookupPropertyService : ILookupPropertyService
    {
        #region Fields
        /// <summary>
        /// Held only in memory and never persisted, so it stays null in a new instance until
        /// SetDefaultProperty is called.
        /// </summary>
        PropertyDto _defaultProperty;
        List<PropertyDto> _properties;
        readonly ILocalStorage _localStorage;
        readonly IUserContext _userContext;
        const string _propertiesKey = "Properties";
        #endregion

        public LookupPropertyService(IUserContext userContext, ILocalStorage localStorage)
        {
            _userContext = userContext;
            _localStorage = localStorage;

            // Because the list starts empty rather than null, GetProperties reads preferences only
            // after the list has been set to null, as Clear does.
            _properties = new List<PropertyDto>();
        }


        public void Clear()
        {
            _defaultProperty = null;
            // Null clears the in-memory list and removes the stored one.
            TrySetProperties(null);
            _userContext.SetCurrentPropertyId(Guid.Empty);
        }
        public PropertyDto GetCurrentProperty()
        {
            return _defaultProperty;
        }

        public List<PropertyDto> GetProperties()
        {
            if (_properties == null&&
                _localStorage.TryGetPreference(_propertiesKey, out List<PropertyDto> pdtos))
            {
                _properties = pdtos;
            }
            return _properties;
        }

        public Guid? GetSelectedPropertyId()
        {
            // With no default property the id is Guid.Empty. That value is written to the user
            // context if it differs there, and it is returned as a non-null value.
            var selectedPropertyId = _defaultProperty?.Id ?? Guid.Empty;
            var currentPropertyId = _userContext.GetCurrentPropertyId();

            if (currentPropertyId != selectedPropertyId)
            {
                _userContext.SetCurrentPropertyId(selectedPropertyId);
            }

            return selectedPropertyId;

        }

        public List<PropertyDto> GetUserProperties()
        {
            return GetProperties();
        }

        public bool GetPropertyIsTenantParkingEnabled()
        {
            return _defaultProperty?.IsTenantAppParkingEnabled ?? false;
        }
        
        public bool GetPropertyIsRbcEventEnabled()
        {
            return _defaultProperty?.IsRbcEventEnabled ?? false;
        }
        
        public bool GetPropertyIsButterflyMXEnabled()
        {
            return _defaultProperty?.IsButterflyMxEnabled ?? false;
        }

        public void SetDefaultProperty(PropertyDto pdto)
        {
            _defaultProperty = pdto;
            // pdto must not be null, since its Id is read at once.
            _userContext.SetCurrentPropertyId(_defaultProperty.Id);
        }

        public void SetUserProperties(List<PropertyDto> properties)
        {
            TrySetProperties(properties);
        }

        public bool TrySetProperties(List<PropertyDto> properties)
        {
            // The in-memory list is replaced first, then storage is updated to match, with removal
            // for null.
            _properties = properties;

            if (_properties == null)
            {
                _localStorage.TryRemovePreferencesKey(_propertiesKey);
            }
            else
            {
                _localStorage.TrySetPreference(_propertiesKey, properties);
            }            
            // Always returns true; the results of the storage calls are not checked.
            return true;
        }
    }
}
