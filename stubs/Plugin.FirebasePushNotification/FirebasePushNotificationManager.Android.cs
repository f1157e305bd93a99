// Stand-in for the Android part of Plugin.FirebasePushNotification: the static set-up the head's Application
// calls (notification channel, Initialize) and ProcessIntent, which turns the extras of an activity started
// from a tapped notification into OnNotificationOpened, as the package does. Set-up is recorded and printed.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Plugin.FirebasePushNotification
{
    public partial class FirebasePushNotificationManager
    {
        public static string DefaultNotificationChannelId { get; set; } = "FirebasePushNotificationChannel";
        public static string DefaultNotificationChannelName { get; set; } = "General";

        public static bool IsInitialized { get; private set; }

        public static void Initialize(Context context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            IsInitialized = true;
            var channel = createDefaultNotificationChannel ? $", channel {DefaultNotificationChannelId} \"{DefaultNotificationChannelName}\"" : "";
            Console.WriteLine($"[push] initialized{channel}{(resetToken ? ", token reset" : "")}");
        }

        /// <summary>An activity started from a notification carries its data in the intent extras: they are reported as opened.</summary>
        public static void ProcessIntent(Activity activity, Intent intent, bool enableDelayedResponse = true)
        {
            var extras = intent?.Extras;
            if (extras == null || extras.IsEmpty)
                return;
            var data = new Dictionary<string, object>();
            foreach (var key in extras.KeySet())
                data[key] = extras.Get(key);
            CrossFirebasePushNotification.Current.SendNotificationOpened(data);
        }
    }
}
