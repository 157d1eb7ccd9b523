// Stand-in for Plugin.FirebasePushNotification (not served here): keeps the subscribed topics; OpenNotification raises OnNotificationOpened as a tapped notification would.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public interface IFirebasePushNotification
    {
        string[] SubscribedTopics { get; }
        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
        void Subscribe(string topic);
        void UnsubscribeAll();
    }

    public class FirebasePushNotificationManager : IFirebasePushNotification
    {
        readonly List<string> topics = new List<string>();

        public string[] SubscribedTopics
        {
            get { lock (topics) return topics.ToArray(); }
        }

        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        /// <summary>
        /// Topics are only kept in this list and no subscription reaches Firebase, unlike the
        /// plugin, which subscribes the device's token to the topic.
        /// </summary>
        public void Subscribe(string topic)
        {
            lock (topics)
                if (!topics.Contains(topic))
                    topics.Add(topic);
        }

        public void UnsubscribeAll()
        {
            lock (topics)
                topics.Clear();
        }

        public void OpenNotification(IDictionary<string, object> data)
        {
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data));
        }
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new FirebasePushNotificationManager();
    }
}
