/*
 * Lists tab kinds. None, with value 0, is the default that a TabItem starts with.
 */
namespace Zensano.Tenant
{
    public enum TabItemType
    {
        None,
        Home,
        Rent,
        Maintenance,
        MyCasa,
        Chat,
        Library
    }
}
