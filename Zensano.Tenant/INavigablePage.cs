/*
 * Marks a page that can ask for an empty navigation bar.
 */
namespace Zensano.Tenant
{
    public interface INavigablePage
    {
        bool EmptyNavBar { get; }
    }
}
