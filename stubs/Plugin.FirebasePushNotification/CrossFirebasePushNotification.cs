// Stand-in for Plugin.FirebasePushNotification: no push service here. Topic subscriptions are
// recorded (and printed) so the app's subscribe/unsubscribe can be seen. Firebase delivery is
// stood in for by the host: SendNotificationReceived / SendNotificationOpened / SendTokenRefresh
// raise the events the app listens to, as a message arriving, a notification tapped and a new
// token would on a phone.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; } = new FirebasePushNotificationManager();
    }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);

    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);

    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public enum NotificationCategoryType
    {
        Default,
        Custom,
        Dismiss
    }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) => Token = token;

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) => Data = data;

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "", NotificationCategoryType type = NotificationCategoryType.Default)
        {
            Data = data;
            Identifier = identifier;
            Type = type;
        }

        public IDictionary<string, object> Data { get; }
        public string Identifier { get; }
        public NotificationCategoryType Type { get; }
    }

    public interface IFirebasePushNotification
    {
        string[] SubscribedTopics { get; }
        string Token { get; }

        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        void Subscribe(string topic);
        void Unsubscribe(string topic);
        void UnsubscribeAll();
        void ClearAllNotifications();
    }

    public partial class FirebasePushNotificationManager : IFirebasePushNotification
    {
        readonly HashSet<string> _topics = new HashSet<string>();

        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        public string[] SubscribedTopics
        {
            get { lock (_topics) return new List<string>(_topics).ToArray(); }
        }

        /// <summary>
        /// Only SendTokenRefresh sets it, so it stays null until the host calls that; the package
        /// gets it from Firebase registration.
        /// </summary>
        public string Token { get; private set; }

        public void Subscribe(string topic)
        {
            lock (_topics) _topics.Add(topic);
            Console.WriteLine($"[push] subscribed to topic {topic}");
        }

        public void Unsubscribe(string topic)
        {
            lock (_topics) _topics.Remove(topic);
            Console.WriteLine($"[push] unsubscribed from topic {topic}");
        }

        public void UnsubscribeAll()
        {
            lock (_topics) _topics.Clear();
            Console.WriteLine("[push] unsubscribed from all topics");
        }

        /// <summary>There is no notification tray here; clearing it is printed.</summary>
        public void ClearAllNotifications() => Console.WriteLine("[push] notifications cleared");

        // ---- host side: what Firebase and the notification tray would do on a phone ----

        /// <summary>A data message arrives (OnNotificationReceived).</summary>
        public void SendNotificationReceived(IDictionary<string, object> data)
        {
            Console.WriteLine($"[push] notification received ({Describe(data)})");
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data ?? new Dictionary<string, object>()));
        }

        /// <summary>The resident taps a notification (OnNotificationOpened).</summary>
        public void SendNotificationOpened(IDictionary<string, object> data, string identifier = "", NotificationCategoryType type = NotificationCategoryType.Default)
        {
            Console.WriteLine($"[push] notification opened ({Describe(data)})");
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data ?? new Dictionary<string, object>(), identifier, type));
        }

        /// <summary>Firebase hands out a new registration token (OnTokenRefresh).</summary>
        public void SendTokenRefresh(string token)
        {
            Token = token;
            Console.WriteLine("[push] token refreshed");
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }

        static string Describe(IDictionary<string, object> data)
        {
            var parts = new List<string>();
            foreach (var pair in data ?? new Dictionary<string, object>())
                parts.Add($"{pair.Key}={pair.Value}");
            return string.Join(", ", parts);
        }
    }
}
