// Stand-in for the Helpers part of Xamarin.CommunityToolkit (package Xamarin.CommunityToolkit): XCT.Init(),
// which on a phone makes sure the toolkit's assembly is loaded and its effects are linked in. Here the
// assembly is referenced directly, so there is nothing to do.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
