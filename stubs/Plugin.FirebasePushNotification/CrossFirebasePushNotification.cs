// Stand-in for Plugin.FirebasePushNotification: registration and the topics this phone is
// subscribed to (a push itself is sent by the host as MessagingCenter's "FCM").
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public interface IFirebasePushNotification
    {
        string[] SubscribedTopics { get; }

        void RegisterForPushNotifications();

        void Subscribe(string topic);

        void Unsubscribe(string topic);

        void UnsubscribeAll();
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new FirebasePushNotification();
    }

    internal class FirebasePushNotification : IFirebasePushNotification
    {
        private readonly List<string> _topics = new List<string>();

        public string[] SubscribedTopics
        {
            get
            {
                lock (_topics)
                    return _topics.ToArray();
            }
        }

        /// <summary>A phone gets its push token here; the stand-in needs none.</summary>
        public void RegisterForPushNotifications()
        {
        }

        public void Subscribe(string topic)
        {
            lock (_topics)
                if (!_topics.Contains(topic))
                    _topics.Add(topic);
        }

        public void Unsubscribe(string topic)
        {
            lock (_topics)
                _topics.Remove(topic);
        }

        public void UnsubscribeAll()
        {
            lock (_topics)
                _topics.Clear();
        }
    }
}
