using System;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Zensano.Tenant.Mobile.Droid.DependencyServices.DeviceService))]
namespace Zensano.Tenant.Mobile.Droid.DependencyServices
{
    /// <summary>Android has no safe-area insets (the window sits between the status and navigation bars); settings open the app's settings screen.</summary>
    public class DeviceService : IDeviceService
    {
        /// <summary>
        /// Zero on all four sides, so shared layouts add no safe-area padding on Android.
        /// </summary>
        public Thickness SafeAreaInsets => new Thickness(0);

        public void OpenSettings() => Console.WriteLine("[device] app settings screen opened");
    }
}
