/*
 * Application entry point that runs before any activity. It keeps the CurrentActivity plugin
 * pointed at the most recently created, started or resumed activity, which DeviceInfoProvider
 * reads. It also sets up Firebase push notifications. On each received notification it asks the
 * resolved nav bar view model to refresh push counts, and then has the tab bar redraw.
 */
using System;
using Android.App;
using Android.OS;
using Autofac;
using Zensano.Data;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;

namespace Zensano.Tenant.Mobile.Droid
{
    [Application(Debuggable = false, Label = "Resident by Harborview", AllowBackup = false,
                        Icon = "@mipmap/app_icon")]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        public MainApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transer)
            : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            // Registers this instance so the OnActivity* methods below receive every activity's
            // lifecycle events.
            RegisterActivityLifecycleCallbacks(this);
            CrossCurrentActivity.Current.Init(this);

            // Notification channels exist only from Android 8.0 (API 26), so the default channel
            // id and name are set only there.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                FirebasePushNotificationManager.DefaultNotificationChannelId = "FirebasePushNotificationChannel";
                FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
            }

            FirebasePushNotificationManager.Initialize(this, false, true, true);
            // Runs for each incoming push. Any exception is swallowed, so a failed refresh cannot
            // escape this callback.
            CrossFirebasePushNotification.Current.OnNotificationReceived += async (s, p) =>
            {
                try
                {
                    p.Data.TryGetValue("action", out var value);
                    Enum.TryParse(value.ToString(), out PushNotificationActionType action);

                    var tabBar = DIContainer.Instance.Resolve<TabBarViewModel>();
                    var navBar = DIContainer.Instance.Resolve<NavBarViewModel>();
                    // Counts are refreshed only when the tab bar resolved and already has a count.
                    // Awaiting GetPushNotificationCounts first lets ReloadUI show the new numbers.
                    if (tabBar?.PushNotificationCount != null)
                    {
                        await (navBar?.GetPushNotificationCounts());
                        tabBar?.ReloadUI();
                    }

                    tabBar = null;
                }
                catch (Exception)
                {
                    // do not need to handle this
                }
            };
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        /// <summary>
        /// Created, started and resumed each replace the tracked activity. Paused, stopped and
        /// destroyed leave it unchanged.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => CrossCurrentActivity.Current.Activity = activity;
        public void OnActivityStarted(Activity activity) => CrossCurrentActivity.Current.Activity = activity;
        public void OnActivityResumed(Activity activity) => CrossCurrentActivity.Current.Activity = activity;
        public void OnActivityDestroyed(Activity activity) { }
        public void OnActivityPaused(Activity activity) { }
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }
        public void OnActivityStopped(Activity activity) { }
    }
}
