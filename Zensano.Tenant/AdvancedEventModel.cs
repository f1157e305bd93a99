/*
 * Declares an empty model type with no members or behavior.
 */
namespace Zensano.Tenant
{
    public class AdvancedEventModel
    {
    }
}
