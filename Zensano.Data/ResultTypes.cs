/*
 * Result codes for the vehicle, payment, maintenance request and file storage services, plus the
 * kinds of action a push notification can carry.
 */
namespace Zensano.Data
{
    /// <summary>
    /// Other is the first member here and in PaymentServiceResultType, so a value that was never
    /// set reads as Other.
    /// </summary>
    public enum VehicleServiceResultType
    {
        Other,
        DuplicateLicencePlate,
        FetchingParkingPassUnsuccessful
    }

    public enum PaymentServiceResultType
    {
        Other,
        CardNotFound,
        CreatePaymentCustomerUnsuccessful,
        CreatePaymentMethodUnsuccessful,
        CreatePaymentUnsuccessful,
        CustomerDoesNotExist,
        MissingPaymentInformation,
        PaymentUnsuccessful,
        UpdatePaymentMethodUnsuccessful
    }

    public enum MaintenanceRequestStatus
    {
        /// <summary>
        /// Success is the first member here and in StoreFileResultType, so a default value of
        /// either type reads as Success.
        /// </summary>
        Success,
        Error,
        InvalidRequest
    }

    public enum StoreFileResultType
    {
        Success,
        InvalidBytes,
        InvalidFileName,
        ExternalDirectoryInaccessible,
        GenericError
    }

    public enum EmergencyMessageType
    {
    }

    public enum TenantDocumentType
    {
    }

    public enum PushNotificationActionType
    {
        /// <summary>
        /// None is the first member, so a default or missing action reads as None.
        /// </summary>
        None,
        TicketNotification,
        Announcement,
        ConferenceRequestNotification,
        PatrolEventNotification,
        Chat,
        Rent,
        CasaHub,
        Maintenance,
        ChatMessage,
        Event_CommonSpaceReservation,
        Event_Visit,
        ChatNotice,
        AlertPayment,
        InsuranceLease
    }
}
