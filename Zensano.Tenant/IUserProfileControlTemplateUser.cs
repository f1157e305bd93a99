/*
 * Default control template members plus whether the navbar property info is shown.
 */
namespace Zensano.Tenant
{
    public interface IUserProfileControlTemplateUser : IDefaultControlTemplateUser
    {
        bool NavbarPropertyInfoVisible { get; }
    }
}
