/*
 * Gives the safe-area insets and opens the device settings screen.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public interface IDeviceService
    {
        Thickness SafeAreaInsets { get; }

        void OpenSettings();
    }
}
