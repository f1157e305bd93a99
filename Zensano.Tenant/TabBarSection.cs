/*
 * Declares an empty class with no members or behaviour.
 */
namespace Zensano.Tenant
{
    public class TabBarSection
    {
    }
}
