/*
 * Defines a Xamarin.Essentials permission that asks for one runtime Android permission,
 * READ_MEDIA_IMAGES. Checking and requesting it are exposed through the shared
 * IReadMediaImagesPermission interface.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using Zensano.Tenant.Domain.Common;

[assembly: Xamarin.Forms.Dependency(typeof(Zensano.Tenant.Mobile.Droid.DependencyServices.ReadMediaImagesPermission))]
namespace Zensano.Tenant.Mobile.Droid.DependencyServices
{
    /// <summary>The READ_MEDIA_IMAGES permission (Android 13 and later), checked and requested through Xamarin.Essentials.</summary>
    public class ReadMediaImagesPermission : Permissions.BasePlatformPermission, IReadMediaImagesPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
            new (string, bool)[] { ("android.permission.READ_MEDIA_IMAGES", true) };

        /// <summary>
        /// Both methods go through the static Essentials helpers with this type as the generic
        /// argument, which then reads RequiredPermissions.
        /// </summary>
        public Task<PermissionStatus> CheckStatusAsync() => Permissions.CheckStatusAsync<ReadMediaImagesPermission>();

        public Task<PermissionStatus> RequestAsync() => Permissions.RequestAsync<ReadMediaImagesPermission>();
    }
}
