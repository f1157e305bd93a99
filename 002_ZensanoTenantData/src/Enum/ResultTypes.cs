namespace Zensano.Data.Enum
{
    public enum SsoCredentialsErrorResponseType
    {
        InvalidAccount,
        MissingConfiguration
    }

    public enum MaintenanceRequestStatus
    {
        Success,
        Error,
        InvalidRequest
    }

    public enum InvalidReturnedData
    {
        PropertyInfo_MissingUnits
    }
}
