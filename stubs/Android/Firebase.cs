// Stand-in for Firebase Cloud Messaging (Firebase.Messaging, Firebase.Iid): topic subscriptions kept on the phone, and
// messages handed to the app's FirebaseMessagingService when their topic is subscribed.
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();
        public HashSet<string> Topics { get; } = new HashSet<string>();
        public void SubscribeToTopic(string topic) => Topics.Add(topic);
        public void UnsubscribeFromTopic(string topic) => Topics.Remove(topic);

        /// <summary>Firebase delivers a message: to the app's messaging service, when it has no topic or a subscribed one.</summary>
        public bool Deliver(RemoteMessage message)
        {
            var topic = message.From?.StartsWith("/topics/") == true ? message.From.Substring(8) : null;
            if (topic != null && !Topics.Contains(topic)) return false;
            var type = PhoneOS.AppTypes<FirebaseMessagingService>().First();
            PhoneOS.CreateService<FirebaseMessagingService>(type).OnMessageReceived(message);
            return true;
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;
        public RemoteMessage(string from, IDictionary<string, string> data, Notification notification)
        {
            From = from; Data = data; this.notification = notification;
        }
        public string From { get; }
        public IDictionary<string, string> Data { get; }
        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            public string Title { get; set; }
            public string Body { get; set; }
        }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        public string Token => "phone-stand-in-token";
    }
}
