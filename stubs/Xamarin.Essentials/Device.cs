// Stand-in for the device parts of Xamarin.Essentials (package Xamarin.Essentials): permissions,
// location and connectivity. There is no device here: a permission request is printed and granted,
// as a resident tapping "Allow" would, and the grant is kept in the phone's data folder (STANDIN_DATA_DIR),
// as the OS keeps it for the installed app; there is no location fix; the network reports Internet.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    public static class Permissions
    {
        static readonly JsonFileStore Statuses = new JsonFileStore("permissions.json");

        /// <summary>
        /// Any stored entry under the permission's type name reads as Granted, whatever its value,
        /// and no entry reads as Denied; Xamarin.Essentials asks the operating system for the
        /// current status instead.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(Statuses.Get(typeof(TPermission).Name) == null ? PermissionStatus.Denied : PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            Console.WriteLine($"[device] permission requested: {typeof(TPermission).Name}");
            Statuses.Set(typeof(TPermission).Name, nameof(PermissionStatus.Granted));
            return Task.FromResult(PermissionStatus.Granted);
        }

        public abstract class BasePermission
        {
        }

        public class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions => new (string, bool)[0];
        }

        public class Camera : BasePermission { }

        public class LocationAlways : BasePermission { }

        public class LocationWhenInUse : BasePermission { }

        public class Phone : BasePermission { }

        public class Photos : BasePermission { }

        public class StorageRead : BasePermission { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class Location
    {
        public Location() { }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public enum GeolocationAccuracy
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Best
    }

    public class GeolocationRequest
    {
        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult<Location>(null);

        /// <summary>
        /// The request's Timeout is ignored and null comes back at once, whereas Xamarin.Essentials
        /// waits for the device to get a fix.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            Console.WriteLine($"[device] location requested ({request?.DesiredAccuracy}): no fix");
            return Task.FromResult<Location>(null);
        }
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }
}
