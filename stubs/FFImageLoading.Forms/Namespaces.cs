// Stand-in for FFImageLoading (package Xamarin.FFImageLoading.Forms): the namespace FFImageLoading is
// imported by one app file ("using FFImageLoading;") although nothing from it is used. A using of a namespace
// that does not exist does not compile, so it holds one small internal placeholder type (not part of the
// package) that only makes the namespace exist.
namespace FFImageLoading
{
    internal static class NamespacePlaceholder
    {
    }
}
