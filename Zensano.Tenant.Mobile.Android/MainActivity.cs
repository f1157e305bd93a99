/*
 * Starts the Forms UI on Android and passes the action of a tapped push notification into the
 * shared App. OnCreate initialises Forms, resolves App from DIContainer with the parsed action,
 * loads it, and only then hands the intent to the Firebase plugin. OnNewIntent only does that
 * hand-off, because SingleTop delivers later taps to the running activity instead of creating a
 * new one.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Autofac;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Zensano.Data;

namespace Zensano.Tenant.Droid
{
    /// <summary>
    /// The Forms activity that SplashActivity starts: it initialises Forms and loads the shared App from the container,
    /// telling it which push notification (the "action" extra a tapped notification carries) opened the app.
    /// </summary>
    [Activity(Label = "Resident by Harborview", Icon = "@mipmap/app_icon", Theme = "@style/MainTheme", MainLauncher = false,
        LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        public const string PushActionExtra = "action";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Forms.Init(this, savedInstanceState);

            // The action is given to App as a typed constructor parameter, so it is fixed at
            // creation; later intents do not change it.
            var app = DIContainer.Instance.Resolve<App>(
                new TypedParameter(typeof(PushNotificationActionType), PushActionFrom(Intent)));
            LoadApplication(app);

            FirebasePushNotificationManager.ProcessIntent(this, Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            FirebasePushNotificationManager.ProcessIntent(this, intent);
        }

        /// <summary>
        /// Parsing ignores case. A missing intent, missing extra or unrecognised text gives None. A
        /// numeric string parses even if it names no member.
        /// </summary>
        static PushNotificationActionType PushActionFrom(Intent intent)
        {
            var value = intent?.Extras?.GetString(PushActionExtra);
            return Enum.TryParse(value, true, out PushNotificationActionType action) ? action : PushNotificationActionType.None;
        }
    }
}
