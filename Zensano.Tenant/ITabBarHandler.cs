/*
 * Receives tab bar item clicks, identified by their TabItemType.
 */
namespace Zensano.Tenant
{
    public interface ITabBarHandler
    {
        void OnTabItemClick(TabItemType type);
    }
}
