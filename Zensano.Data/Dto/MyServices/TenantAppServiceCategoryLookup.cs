/*
 * A lookup that adds nothing to BaseLookup; it only gives service categories their own type.
 */
namespace Zensano.Data.Dto.MyServices
{
    public class TenantAppServiceCategoryLookup : BaseLookup
    {
    }
}
