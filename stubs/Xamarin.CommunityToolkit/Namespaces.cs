// Stand-in for Xamarin.CommunityToolkit (package Xamarin.CommunityToolkit): the namespaces
// Xamarin.CommunityToolkit.UI.Views and Xamarin.CommunityToolkit.Extensions are imported by the app's files
// ("using ...;") although nothing from them is used. A using of a namespace that does not exist does not
// compile, so each holds one small internal placeholder type (not part of the package) that only makes the
// namespace exist.
namespace Xamarin.CommunityToolkit.UI.Views
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    internal static class NamespacePlaceholder
    {
    }
}
