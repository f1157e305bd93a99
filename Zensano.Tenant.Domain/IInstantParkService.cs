/*
 * Declares the contracts for parking reservations and vehicles, the stored payment card, rent and
 * balance, events, and the property's services and ads. Most members return a bool or a DTO.
 * CreateInstantParkReservationAsync returns a PaymentServiceHttpResponse, whose ResponseType sits
 * beside the booked reservations. GetVehiclesAsync returns a TenantVehicleHttpResponse.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zensano.Data;

namespace Zensano.Tenant.Domain
{
    public interface IInstantParkService
    {
        /// <summary>
        /// Takes the same argument type as CreateInstantParkReservationAsync, so one model can be
        /// checked and then booked.
        /// </summary>
        Task<bool> CheckIfSpotsAreAvailableAsync(CreateTenantInstantParkReservationArgs model);

        Task<bool> CreateInstantParkInvoiceAsync(TenantInstantParkInvoiceArgs model);

        Task<PaymentServiceHttpResponse<List<BookedReservation>>> CreateInstantParkReservationAsync(CreateTenantInstantParkReservationArgs model);

        Task<bool> CreateVehicleAsync(string vehicleLicencePlate, string description);

        Task<bool> DeleteVehicleAsync(Guid vehicleId);

        Task<InstantParkConfig> GetInstantParkConfigAsync();

        Task<List<ParkingPass>> GetParkingPassAsync(Guid parkingPassId);

        Task<IEnumerable<ParkingPass>> GetParkingPassesAsync();

        Task<PropertyParkingSetupInfo> GetPropertySetupInfoAsync();

        Task<IEnumerable<DateTime>> GetUnavailableParkingSpotsAsync();

        Task<TenantInstantParkCarEntry> GetVehicleAsync(Guid vehicleId);

        Task<TenantVehicleHttpResponse<IEnumerable<TenantInstantParkCarEntry>>> GetVehiclesAsync();

        Task<bool> UpdateVehicleAsync(TenantInstantParkCarEntry tenantInstantParkCarEntry);
    }

    public interface IPaymentService
    {
        Task<bool> DeleteCardAsync();

        string GetCardTokenizationUrl();

        Task<CreditCard> LoadPaymentCustomerCard();

        Task<bool> SaveCardInformationAsync(CreditCardDetails cardDetails);
    }

    public interface IRentService
    {
        Task<RentTransactionList> FindRentTransactionListAsync(int months);

        Task<RentInfo> GetRentInfoAsync();

        Task<string> GetRentPaymentUrlAsync(RentInfo parameters);

        Task<TenantBalanceRest> GetTenantBalanceAsync();
    }

    public interface IEventService
    {
        Task<EventDetailDto> GetEventDetailAsync(Guid id);

        /// <summary>
        /// The only member here that returns a Xamarin.Forms type, an ImageSource built from a
        /// link.
        /// </summary>
        Xamarin.Forms.ImageSource GetEventImage(string link);

        Task<Dataset<EventDetailDto>> GetEventsListAsync(EventType eventType, int pageNumber, int pageSize);

        Task<bool> NewEventExists();

        Task<bool> UpdateEventAsync(EventDetailDto eventDetail);
    }

    public interface IMyServices
    {
        Task<UserInfoDto> DisableServicesDisclaimerAsync();

        /// <summary>
        /// Returns the raw HttpResponseMessage, so reading the content is left to the caller.
        /// </summary>
        Task<System.Net.Http.HttpResponseMessage> GetFileEntryAsync(Guid fileEntryId);

        Task<List<TenantAppServiceVendor>> GetServicesAsync(Guid propertyId);

        Task<List<TenantAppAd>> GetTenantAppAdsAsync(Guid propertyId);
    }
}
