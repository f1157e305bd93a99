/*
 * Holds one shared layout value: a margin of 16 units for bottom views.
 */
namespace Zensano.Tenant
{
    public static class MaterialConstants
    {
        public const double BottomViewsMargin = 16;
    }
}
