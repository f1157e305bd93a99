// Stand-in for Rg.Plugins.Popup (package Rg.Plugins.Popup): the namespace Rg.Plugins.Popup.Extensions is
// imported by app files ("using Rg.Plugins.Popup.Extensions;") although nothing from it is used. A using of a
// namespace that does not exist does not compile, so it holds one small internal placeholder type (not part
// of the package) that only makes the namespace exist.
namespace Rg.Plugins.Popup.Extensions
{
    internal static class NamespacePlaceholder
    {
    }
}
