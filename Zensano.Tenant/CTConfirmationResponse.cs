/*
 * Lists the two outcomes of a confirmation: approved or denied.
 */
namespace Zensano.Tenant
{
    public enum CTConfirmationResponse
    {
        Approved,
        Denied
    }
}
