/*
 * Platform hook that ends the running application.
 */
namespace Zensano.Tenant
{
    public interface ICloseApplicationService
    {
        void CloseApplication();
    }
}
