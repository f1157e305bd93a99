/*
 * Wraps the tenant parking endpoints under one route prefix. Every method builds its URL with
 * CompileUrl and calls the injected IHttpService. Most then pass the reply through GetResponseData
 * and HandleTenantHttpResponseErrorMessageAsync before returning data or a fallback. The fallback
 * differs per method (false, null, an empty list or an empty vehicle), so callers must check each
 * one on its own terms. Reservation and pass times are converted in place to local time before
 * they are returned.
 */
using Zensano.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace Zensano.Tenant.Domain
{
    public class InstantParkService : Services.BaseCommunicationService, IInstantParkService
    {
        private readonly IHttpService _httpService;
        /// <summary>
        /// Base path for every request in this class; CompileUrl appends the per-call segment to
        /// it.
        /// </summary>
        readonly string _routeInstantPark = "mobile/tenant-app/parking";

        public InstantParkService(IHttpService httpService)
        {
            _httpService = httpService;
        }

        /// <summary>
        /// Joins prefix and segment with one slash, so "vehicle" gives
        /// "mobile/tenant-app/parking/vehicle". A null or empty segment yields the bare prefix with
        /// no trailing slash.
        /// </summary>
        string CompileUrl(string relativeUrl) =>
            !string.IsNullOrEmpty(relativeUrl) ?
                $"{_routeInstantPark}/{relativeUrl}" : _routeInstantPark;


        public async Task<bool> CreateVehicleAsync(string vehicleLicencePlate, string description)
        {
            var uri = CompileUrl("vehicle");

            // Both fields are trimmed through the null-conditional operator, so null inputs stay
            // null instead of throwing.
            var tenantVehicleDto =
                new TenantInstantParkCarEntryCreateArgs
                {
                    Description = description?.Trim(),
                    LicensePlate = vehicleLicencePlate?.Trim()
                };

            var result = await _httpService.PostAsync<TenantVehicleHttpResponse<bool>>(uri, tenantVehicleDto);
            var response = GetResponseData(result);
            // The error handler runs before the data is read. The result is true only when the
            // unwrapped data is true; a missing response or missing data gives false.
            await _httpService.HandleTenantHttpResponseErrorMessageAsync(response, response?.ResponseType);
            return response?.Data ?? false;

        }


        public async Task<PaymentServiceHttpResponse<List<BookedReservation>>>
            CreateInstantParkReservationAsync(CreateTenantInstantParkReservationArgs model)
        {
            var uri = CompileUrl("reservation");

            // Uses the long PostAsync overload with positional arguments, including 200 as the
            // expected status, where the other calls use the short form.
            var result = await _httpService
                .PostAsync<PaymentServiceHttpResponse<List<BookedReservation>>>
                (uri, model, default(ContentType), System.Net.HttpStatusCode.OK, false, null, null, 300);

            var response = GetResponseData(result);

            // ToLocalTime treats values of unspecified kind as UTC. The whole response, not just
            // Data, is returned so the caller can read its other members.
            if (response?.Data != null)
            {
                foreach(var item in response.Data)
                {
                    item.StartTime = item.StartTime.ToLocalTime();
                    item.EndTime = item.EndTime.ToLocalTime();
                }
            }
            
            await _httpService.HandleTenantHttpResponseErrorMessageAsync(response, response?.ResponseType);
            return response;
        }


        public async Task<bool> CheckIfSpotsAreAvailableAsync(CreateTenantInstantParkReservationArgs model)
        {
            var uri = CompileUrl("spot-available");
            var result = await _httpService.PostAsync<TenantVehicleHttpResponse<bool>>(uri, model);
            var response = GetResponseData(result);
            await _httpService.HandleTenantHttpResponseErrorMessageAsync(response, response?.ResponseType);
            return response?.Data ?? false;
        }

        public async Task<bool> CreateInstantParkInvoiceAsync(TenantInstantParkInvoiceArgs model)
        {
            var uri = CompileUrl("tenant-instant-park-invoice");
            // Success rests only on the transport result's IsSuccessful; the body is not read.
            var result = await _httpService.PostAsync<bool>(uri, model);
            return result.IsSuccessful;
        }


        public async Task<TenantVehicleHttpResponse<IEnumerable<TenantInstantParkCarEntry>>> GetVehiclesAsync()
        {
            var uri = CompileUrl("vehicles");
            var result = await _httpService
                .GetAsync<TenantVehicleHttpResponse<IEnumerable<TenantInstantParkCarEntry>>>(uri);
            // Returns the unwrapped response without calling the error handler, so callers handle
            // failures themselves.
            return GetResponseData(result);
        }


        public async Task<bool> UpdateVehicleAsync(TenantInstantParkCarEntry tenantInstantParkCarEntry)
        {
            var uri = CompileUrl("vehicle");
            // Sends the whole entry with PUT to the same "vehicle" path that creation posts to.
            var result = await _httpService.PutAsync<bool>(uri, tenantInstantParkCarEntry);
            return result.IsSuccessful;
        }


        public async Task<IEnumerable<ParkingPass>> GetParkingPassesAsync()
        {
            var uri = CompileUrl("park-passes");

            var result = await _httpService
                .GetAsync<IEnumerable<ParkingPass>>(uri);
            
            if (result?.Data != null)
            {
                foreach (var item in result.Data)
                {
                    // Start and end times are optional here, so only values that are present are
                    // converted.
                    if (item.StartTime.HasValue)
                    {
                        item.StartTime = item.StartTime.Value.ToLocalTime();
                    }
                    if (item.EndTime.HasValue)
                    {
                        item.EndTime = item.EndTime.Value.ToLocalTime();
                    }
                }
            }

            // On failure an empty list is returned instead of null.
            return result.IsSuccessful ? result.Data : new List<ParkingPass>();
        }
        
        public async Task<InstantParkConfig> GetInstantParkConfigAsync()
        {
            var uri = CompileUrl("config");
            var result = await _httpService
                .GetAsync<TenantVehicleHttpResponse<InstantParkConfig>>(uri);
            var response = GetResponseData(result);
            await _httpService.HandleTenantHttpResponseErrorMessageAsync(response, response?.ResponseType);
            // ?? binds tighter than ?:, so this reads (IsSuccess ?? false) ? Data : null. A
            // missing response and a false IsSuccess both give null.
            return response?.IsSuccess ?? false ? response.Data : null;
        }
        
        public async Task<PropertyParkingSetupInfo> GetPropertySetupInfoAsync()
        {
            var uri = CompileUrl("property-setup-info");
            var result = await _httpService
                .GetAsync<PropertyParkingSetupInfo>(uri);
            // Returns result.Data as it is, with no success check or error handling.
            return result.Data;
        }

        public async Task<List<ParkingPass>> GetParkingPassAsync(Guid parkingPassId)
        {
            // The pass id goes into the path in the default hyphenated Guid format, and the reply
            // is typed as a list.
            var uri = CompileUrl($"parking-pass-details/{parkingPassId}");
            var result = await _httpService
                .GetAsync<TenantVehicleHttpResponse<List<ParkingPass>>>(uri);
            
            var response = GetResponseData(result);
            await _httpService.HandleTenantHttpResponseErrorMessageAsync(response, response?.ResponseType);

            if (response?.Data != null)
            {
                foreach (var item in response.Data)
                {
                    if (item.StartTime.HasValue)
                    {
                        item.StartTime = item.StartTime.Value.ToLocalTime();
                    }
                    if (item.EndTime.HasValue)
                    {
                        item.EndTime = item.EndTime.Value.ToLocalTime();
                    }
                }
            }
            
            return response?.IsSuccess ?? false ? response.Data : null;
        }
        
        public async Task<IEnumerable<DateTime>> GetUnavailableParkingSpotsAsync()
        {
            var uri = CompileUrl("unavailable-parking-dates");
            var result = await _httpService
                .GetAsync<TenantVehicleHttpResponse<IEnumerable<DateTime>>>(uri);
            var response = GetResponseData(result);
            // Passes null as the handler's second argument instead of the response type. A missing
            // response or missing data gives an empty list.
            await _httpService.HandleTenantHttpResponseErrorMessageAsync(response, null);
            return response?.Data ?? new List<DateTime>();
        }
        
        public async Task<bool> DeleteVehicleAsync(Guid vehicleId)
        {
            var uri = CompileUrl($"vehicle/{vehicleId}");
            var result = await _httpService.DeleteAsync(uri);
            // Only an exact 200 counts as deleted, so any other status, including other 2xx codes,
            // returns false.
            return result.Code == System.Net.HttpStatusCode.OK;
        }

        public async Task<TenantInstantParkCarEntry> GetVehicleAsync(Guid vehicleId)
        {
            var uri = CompileUrl($"vehicle/{vehicleId}");
            var result = await _httpService.GetAsync<TenantInstantParkCarEntry>(uri);
            // On failure a new, empty entry is returned, so a non-null result does not mean the
            // vehicle was found.
            return result.IsSuccessful ? result.Data : new TenantInstantParkCarEntry();
        }


    }
}
