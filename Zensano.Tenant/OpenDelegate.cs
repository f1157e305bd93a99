/*
 * Declares two callback signatures that return nothing, one taking no argument and one taking a
 * single item.
 */
namespace Zensano.Tenant
{
    public delegate void OpenDelegate();

    public delegate void OpenDelegate<T>(T item);
}
