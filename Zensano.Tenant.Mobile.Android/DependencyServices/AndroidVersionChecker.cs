using Android.OS;
using Zensano.Tenant.Domain.Common;

[assembly: Xamarin.Forms.Dependency(typeof(Zensano.Tenant.Mobile.Droid.DependencyServices.AndroidVersionChecker))]
namespace Zensano.Tenant.Mobile.Droid.DependencyServices
{
    /// <summary>Compares the device's API level with the one asked about.</summary>
    public class AndroidVersionChecker : IAndroidVersionChecker
    {
        /// <summary>
        /// The comparison is inclusive: a device on API level 33 asked about 33 gets true.
        /// </summary>
        public bool IsAndroidVersionHigherOrEqual(int sdkVersion) => (int)Build.VERSION.SdkInt >= sdkVersion;
    }
}
