// Stand-in for Plugin.FirebasePushNotification: no push service here. Topic subscriptions are
// recorded (and printed) so the app's subscribe/unsubscribe can be seen.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; } = new FirebasePushNotificationManager();
    }

    public class FirebasePushNotificationManager
    {
        readonly HashSet<string> _topics = new HashSet<string>();

        public string[] SubscribedTopics
        {
            get { lock (_topics) return new List<string>(_topics).ToArray(); }
        }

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
    }
}
