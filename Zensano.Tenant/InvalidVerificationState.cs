/*
 * Three states, numbered 0 to 2 in declaration order, with Initial as the default.
 */
namespace Zensano.Tenant
{
    public enum InvalidVerificationState
    {
        Initial,
        EnterAdditionalInfo,
        Submitted
    }
}
