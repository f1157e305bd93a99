/*
 * Reports the app version and build, plus device layout metrics such as status bar, navigation bar
 * and safe-area sizes, and whether the device is an iPhone X.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public interface IDeviceInfoProvider
    {
        double Android_StatusBarHeight { get; }

        string Build { get; }

        Thickness iOS_SafeAreaInsets { get; }

        double NavbarHeight { get; }

        string Version { get; }

        bool IsIphoneXDevice();
    }
}
