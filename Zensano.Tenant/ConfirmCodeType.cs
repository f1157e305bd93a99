/*
 * Results of checking a confirmation code: expired, mismatched, or accepted.
 */
namespace Zensano.Tenant
{
    public enum ConfirmCodeType
    {
        CodeExpired,
        CodeMismatch,
        Success
    }
}
