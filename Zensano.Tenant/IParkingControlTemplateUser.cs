/*
 * Default control template members plus the parking icon frame's visibility.
 */
namespace Zensano.Tenant
{
    public interface IParkingControlTemplateUser : IDefaultControlTemplateUser
    {
        bool ParkingIconFrameIsVisible { get; }
    }
}
