/*
 * Names the tabs of a lease page. None, with value 0, is the default.
 */
namespace Zensano.Tenant
{
    public enum LeasePageTab
    {
        None,
        Details,
        Documents
    }
}
