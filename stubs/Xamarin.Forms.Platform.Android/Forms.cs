// Stand-in for the Android entry points of Xamarin.Forms.Platform.Android: Forms.Init, FormsAppCompatActivity
// and ColorExtensions. LoadApplication makes the app the current one, shows its MainPage (renderers are
// "created" for the pages on screen: see Platform.cs) and starts it (SendStart). The back key goes to the page
// on top first. Forms.ApplicationLoaded is a host hook that real Xamarin.Forms does not have: it lets a host
// (the launcher, tests) follow an app that an activity loads.
using System;
using System.Linq;
using global::Android.Content;
using global::Android.OS;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        /// <summary>Raised by LoadApplication before the application starts (a stand-in hook for hosts).</summary>
        public static event EventHandler<Application> ApplicationLoaded;

        public static void Init(Context activity, Bundle bundle)
        {
#pragma warning disable 618
            Context = activity ?? throw new ArgumentNullException(nameof(activity));
#pragma warning restore 618
            IsInitialized = true;
        }

        internal static void OnApplicationLoaded(Application application) => ApplicationLoaded?.Invoke(null, application);
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        Application application;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init (Activity, Bundle) before this");
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            global::Xamarin.Forms.Application.Current = application;
            var tracker = RendererTracker.For(application);
            Forms.OnApplicationLoaded(application);
            tracker.ShowCurrentPages();
            application.SendStart();
        }

        /// <summary>The back key goes to the page on top (a modal page, else the MainPage); if it does not handle it, the activity does.</summary>
        public override void OnBackPressed()
        {
            var top = application?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? application?.MainPage;
            if (top != null && top.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }
    }

    public static class ColorExtensions
    {
        /// <summary>The Android colour of a Forms colour; Color.Default gives transparent.</summary>
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            if (self.IsDefault)
                return global::Android.Graphics.Color.Transparent;
            return new global::Android.Graphics.Color((byte)Math.Round(self.R * 255), (byte)Math.Round(self.G * 255),
                (byte)Math.Round(self.B * 255), (byte)Math.Round(self.A * 255));
        }

        public static global::Android.Graphics.Color ToAndroid(this Color self, Color defaultColor) =>
            self.IsDefault ? defaultColor.ToAndroid() : self.ToAndroid();

        public static Color ToColor(this global::Android.Graphics.Color color) => Color.FromRgba(color.R, color.G, color.B, color.A);
    }
}
