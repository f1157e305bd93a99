/*
 * Writes a message to the crash reporting log; the message defaults to empty.
 */
namespace Zensano.Tenant
{
    public interface ICrashlyticsService
    {
        void Log(string message = "");
    }
}
