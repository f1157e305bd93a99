/*
 * Supplies device and app facts to the shared Xamarin.Forms code through the dependency
 * registration below, and reads the current Android activity from the CurrentActivity plugin
 * whenever it needs one. The status bar and navigation bar heights are looked up as platform
 * dimension resources and converted from pixels to density-independent units on every read. The
 * version name and version code come from the package manager and are cached after the first read.
 * If the package lookup fails, a placeholder string is cached instead. The iOS-specific members
 * return fixed neutral values on this platform.
 */
using System;
using Xamarin.Forms;

[assembly: Dependency(typeof(Zensano.Tenant.Mobile.Droid.DeviceInfoProvider))]

namespace Zensano.Tenant.Mobile.Droid
{
    public class DeviceInfoProvider : IDeviceInfoProvider
    {
        /// <summary>
        /// Cached result of Build. It is meaningful only once _buildInitialized is true, and that
        /// flag also stops a failed lookup's placeholder from being retried.
        /// </summary>
        private string _build;
        private bool _buildInitialized;

        private string _version;
        private bool _versionInitialized;

        public DeviceInfoProvider()
        {

        }

        public double Android_StatusBarHeight
        {
            get
            {
                double result = 0.0;
                var activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;

                // GetIdentifier returns 0 when no such resource exists, so the height stays 0.0 in
                // that case.
                int resourceId = activity.Resources.GetIdentifier("status_bar_height", "dimen", "android");
                if (resourceId > 0)
                {
                    // Dividing by Density turns pixels into units; for example, 63 px at density
                    // 2.625 gives 24.0.
                    result = activity.Resources.GetDimensionPixelSize(resourceId) / activity.Resources.DisplayMetrics.Density;
                }

                return result;
            }
        }

        public string Build
        {
            get
            {
                if (_buildInitialized)
                {
                    return _build;
                }
                try
                {
                    var activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
                    var info = activity.PackageManager.GetPackageInfo(activity.PackageName, 0);
                    _build = info.LongVersionCode.ToString();
                }
                catch (Android.Content.PM.PackageManager.NameNotFoundException)
                {
                    _build = "[version n/a]";
                }
                // The flag is set after both success and fallback, so the package manager is
                // queried at most once per instance.
                _buildInitialized = true;
                return _build;
            }
        }

        public Thickness iOS_SafeAreaInsets => new Thickness(0, 0, 0, 0);

        public double NavbarHeight
        {
            get
            {
                double result = 0.0;
                var activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;

                // Same lookup and conversion as Android_StatusBarHeight, but for the navigation
                // bar dimension, with 0.0 if the resource is absent.
                int resourceId = activity.Resources.GetIdentifier("navigation_bar_height", "dimen", "android");
                if (resourceId > 0)
                {
                    result = activity.Resources.GetDimensionPixelSize(resourceId) / activity.Resources.DisplayMetrics.Density;
                }

                return result;
            }
        }

        public string Version
        {
            get
            {
                if (_versionInitialized)
                {
                    return _version;
                }
                try
                {
                    var activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
                    var info = activity.PackageManager.GetPackageInfo(activity.PackageName, 0);
                    _version = info.VersionName;
                }
                catch (Android.Content.PM.PackageManager.NameNotFoundException)
                {
                    _version = "[build n/a]";
                }
                // Like Build, the cached value is reused for the life of this instance, including
                // the placeholder after a failure.
                _versionInitialized = true;
                return _version;
            }
        }

        public bool IsIphoneXDevice() => false;
    }
}
