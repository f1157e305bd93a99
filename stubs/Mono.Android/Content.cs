// Stand-in for Android.Content, Android.Content.PM, Android.Content.Res and Android.Util (Mono.Android).
// A Context knows its resources and package; Context.StartActivity really creates and starts the activity an
// Intent names (see Android.App.Activity). Resources answer with plain values: no resource table, density 1.
// The package version comes from STANDIN_APP_VERSION ("M.m.p-build", default 1.0.0-1), as Xamarin.Essentials' does.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        Res.Resources resources;
        PM.PackageManager packageManager;

        public virtual Res.Resources Resources => resources ?? (resources = new Res.Resources());
        public virtual PM.PackageManager PackageManager => packageManager ?? (packageManager = new PM.PackageManager());
        /// <summary>
        /// The fixed manifest name is returned for every Context, with nothing read from a running
        /// package.
        /// </summary>
        public virtual string PackageName => PM.PackageManager.DefaultPackageName;
        public virtual Context ApplicationContext => Android.App.Application.Context;

        /// <summary>Starts the activity the intent names, as Android does (after the current lifecycle call returns).</summary>
        public virtual void StartActivity(Intent intent) => Android.App.Activity.Start(intent);
    }

    /// <summary>
    /// Holds no base context, so every member is the Context default; Android's ContextWrapper
    /// forwards each call to the context it wraps.
    /// </summary>
    public class ContextWrapper : Context
    {
        public ContextWrapper()
        {
        }

        protected ContextWrapper(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
        ClearTask = 0x00008000,
        ReorderToFront = 0x00020000
    }

    public class Intent : Java.Lang.Object
    {
        Bundle extras;

        public Intent()
        {
        }

        public Intent(string action) => Action = action;

        public Intent(Context packageContext, Type type)
        {
            Context = packageContext;
            ComponentType = type ?? throw new ArgumentNullException(nameof(type));
        }

        public Intent(Intent original)
        {
            if (original == null)
                return;
            Action = original.Action;
            Context = original.Context;
            ComponentType = original.ComponentType;
            Flags = original.Flags;
            if (original.extras != null)
                extras = new Bundle(original.extras);
        }

        public string Action { get; set; }
        public ActivityFlags Flags { get; set; }

        /// <summary>The activity class this intent names (the component of an explicit intent).</summary>
        public Type ComponentType { get; }

        internal Context Context { get; }

        /// <summary>A copy of the extras, or null when there are none (as on Android).</summary>
        public Bundle Extras => extras == null ? null : new Bundle(extras);

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtras(Bundle bundle)
        {
            if (bundle != null)
                (extras ?? (extras = new Bundle())).PutAll(bundle);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            (extras ?? (extras = new Bundle())).PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            (extras ?? (extras = new Bundle())).PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            (extras ?? (extras = new Bundle())).PutBoolean(name, value);
            return this;
        }

        public bool HasExtra(string name) => extras?.ContainsKey(name) == true;
        public string GetStringExtra(string name) => extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => extras == null ? defaultValue : extras.GetInt(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => extras == null ? defaultValue : extras.GetBoolean(name, defaultValue);
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public long LongVersionCode { get; set; }

        [Obsolete("deprecated")]
        public int VersionCode => (int)LongVersionCode;
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>The package name in the head's AndroidManifest.xml.</summary>
        public const string DefaultPackageName = "com.zensano.tenant";

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException()
            {
            }

            public NameNotFoundException(string name) : base(name)
            {
            }
        }

        /// <summary>This app is the only package installed; its version comes from STANDIN_APP_VERSION ("M.m.p-build").</summary>
        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // The flags are ignored, so no activities or meta-data are filled in, which Android
            // adds when Activities or MetaData is asked for.
            if (packageName != DefaultPackageName)
                throw new NameNotFoundException(packageName);
            var value = Environment.GetEnvironmentVariable("STANDIN_APP_VERSION");
            var version = string.IsNullOrWhiteSpace(value) ? "1.0.0-1" : value.Trim();
            var dash = version.IndexOf('-');
            var name = dash < 0 ? version : version.Substring(0, dash);
            long.TryParse(dash < 0 ? "1" : version.Substring(dash + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out var code);
            return new PackageInfo { PackageName = packageName, VersionName = name, LongVersionCode = code };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        // The few framework dimens the head reads, in dp (density is 1, so also in pixels).
        static readonly Dictionary<string, (int Id, int Value)> Dimens = new Dictionary<string, (int, int)>
        {
            ["android:dimen/status_bar_height"] = (0x01050000, 24),
            ["android:dimen/navigation_bar_height"] = (0x01050001, 48),
        };

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>The id of a named resource, or 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) =>
            Dimens.TryGetValue($"{defPackage}:{defType}/{name}", out var entry) ? entry.Id : 0;

        public int GetDimensionPixelSize(int id)
        {
            foreach (var entry in Dimens.Values)
                if (entry.Id == id)
                    return (int)Math.Round(entry.Value * DisplayMetrics.Density);
            throw new NotFoundException($"Resource ID #0x{id:x}");
        }

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}

namespace Android.Util
{
    /// <summary>
    /// Fixed figures for a 1080 by 1920 screen at 160 dpi; Android fills these from the device's
    /// display.
    /// </summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 1f;
        public float ScaledDensity { get; set; } = 1f;
        public int DensityDpi { get; set; } = 160;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }
}
