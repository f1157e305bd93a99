/*
 * Names which tab of the chat page is selected, with None meaning no tab.
 */
namespace Zensano.Tenant
{
    public enum ChatPageTab
    {
        None,
        Chat,
        Notifications
    }
}
