/*
 * Declares an interface with no members, so implementing it adds nothing a class must provide.
 */
namespace Zensano.Tenant
{
    public interface INavigableViewModel
    {
    }
}
