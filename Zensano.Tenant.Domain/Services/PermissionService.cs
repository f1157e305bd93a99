/*
 * Checks and requests device permissions through Xamarin.Essentials and shows alerts when a
 * permission is denied or a feature is not supported. Storage access takes a platform branch:
 * Photos on iOS, a platform-specific media-images permission from DependencyService on Android 13
 * and later, and StorageRead everywhere else. The storage methods turn most exceptions into
 * Unknown but rethrow FeatureNotSupportedException and PermissionException. The location and phone
 * checks return false on any exception. The camera methods have no handler, so their exceptions
 * reach the caller.
 */
using Zensano.Tenant.Domain.Common;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Zensano.Tenant.Domain.Services
{
    public class PermissionService : IPermissionService
    {
        /// <summary>
        /// Granted if either the Always or the WhenInUse location permission is granted.
        /// </summary>
        public async Task<bool> IsLocationServiceGrantedAsync()
        {
            try
            {
                // Checks run one after the other. An exception in the first one returns false even
                // if WhenInUse would have been granted.
                var isGrantedAlways = await Permissions.CheckStatusAsync<Permissions.LocationAlways>() == PermissionStatus.Granted;
                var isGrantedWhenInUse = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted;

                return isGrantedAlways || isGrantedWhenInUse;
            }
            catch
            {
                return false;
            }
        }

        public async Task<bool> IsPhonePermissionGrantedAsync()
        {
            try
            {
                return await Permissions.CheckStatusAsync<Permissions.Phone>() == PermissionStatus.Granted;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// FeatureNotSupportedException and PermissionException from the status lookup reach the
        /// caller here.
        /// </summary>
        public async Task<bool> IsStorageReadWritePermissionGrantedAsync()
        {
            var storagePermissionStatus = await GetStoragePermissionStatusAsync();

            return storagePermissionStatus == PermissionStatus.Granted;
        }

        public async Task<bool> IsCameraPermissionGrantedAsync()
        {
            var cameraStoragePermissionStatus = await GetCameraPermissionStatusAsync();

            return cameraStoragePermissionStatus == PermissionStatus.Granted;
        }

        public async Task<PermissionStatus> GetCameraPermissionStatusAsync()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
            return status;
        }

        /// <summary>
        /// Shows a prompt only when the permission is not already granted.
        /// </summary>
        public async Task<PermissionStatus> RequestCameraPermissionAsync()
        {
            var status = await GetCameraPermissionStatusAsync();
            if (status == PermissionStatus.Granted)
            {
                return status;
            }

            return await Permissions.RequestAsync<Permissions.Camera>();
        }

        /// <summary>
        /// Any platform other than iOS and Android 13+ falls through to StorageRead.
        /// </summary>
        public async Task<PermissionStatus> GetStoragePermissionStatusAsync()
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // iOS
                    return await Permissions.CheckStatusAsync<Permissions.Photos>();
                }

                // Replaced in both branches below, so Unknown is returned only from the catch.
                var status = PermissionStatus.Unknown;

                // Android
                if (Device.RuntimePlatform == Device.Android && DependencyService.Get<IAndroidVersionChecker>().IsAndroidVersionHigherOrEqual((int)AndroidSdkVersion.Android13_T))
                {
                    status = await DependencyService.Get<IReadMediaImagesPermission>().CheckStatusAsync();
                }
                else
                {
                    status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                }

                return status;
            }
            catch (Exception ex)
            {
                // Only these two exception types propagate. Every other exception becomes Unknown.
                if (ex is FeatureNotSupportedException || ex is PermissionException)
                {
                    // Handle not supported on device exception
                    throw;
                }

                // Unable to get item
                return PermissionStatus.Unknown;
            }
        }

        /// <summary>
        /// On iOS it prompts for Photos only when the check is not Granted. Elsewhere it first runs
        /// the full status check and returns Granted without prompting when possible.
        /// </summary>
        public async Task<PermissionStatus> RequestStoragePermissionAsync()
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // iOS
                    var status = await Permissions.CheckStatusAsync<Permissions.Photos>();
                    if (status != PermissionStatus.Granted)
                    {
                        status = await Permissions.RequestAsync<Permissions.Photos>();
                    }

                    return status;
                }


                var isGranted = await IsStorageReadWritePermissionGrantedAsync();
                if (isGranted)
                {
                    return PermissionStatus.Granted;
                }

                var resultStatus = PermissionStatus.Unknown;

                // Android
                if (Device.RuntimePlatform == Device.Android && DependencyService.Get<IAndroidVersionChecker>().IsAndroidVersionHigherOrEqual((int)AndroidSdkVersion.Android13_T))
                {
                    // Android 13+ reads media images through the platform service, requesting only
                    // if the check is not Granted.
                    resultStatus = await DependencyService.Get<IReadMediaImagesPermission>().CheckStatusAsync();
                    if (resultStatus != PermissionStatus.Granted)
                    {
                        resultStatus = await DependencyService.Get<IReadMediaImagesPermission>().RequestAsync();
                    }
                }
                else
                {
                    // Older Android versions and other platforms request StorageRead directly,
                    // with no separate check first.
                    resultStatus = await Permissions.RequestAsync<Permissions.StorageRead>();
                }

                return resultStatus;
            }
            catch (Exception ex)
            {
                if (ex is FeatureNotSupportedException || ex is PermissionException)
                {
                    // Handle not supported on device exception
                    throw;
                }

                // Unable to get item
                return PermissionStatus.Unknown;
            }
        }

        /// <summary>
        /// With no application or main page, the null-conditional yields a null Task. The ??
        /// substitutes a completed one, so awaiting does not throw and no alert is shown.
        /// </summary>
        public async Task DisplayPermissionNotGrantedAsync()
        {
            await (Application.Current?.MainPage?.DisplayAlert("Permission not granted", "Permission for this feature was not granted on this device.", "OK") ?? Task.CompletedTask);
        }

        public async Task DisplayFeatureNotSupportedAsync()
        {
            await (Application.Current?.MainPage?.DisplayAlert("Feature not supported", $"Feature is not supported on this device.", "OK") ?? Task.CompletedTask);
        }
    }
}
