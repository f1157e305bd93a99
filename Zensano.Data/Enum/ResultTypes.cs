/*
 * Error kinds for single sign-on credentials and for property data returned without units.
 */
namespace Zensano.Data.Enum
{
    public enum SsoCredentialsErrorResponseType
    {
        InvalidAccount,
        MissingConfiguration
    }

    public enum InvalidReturnedData
    {
        PropertyInfo_MissingUnits
    }
}
