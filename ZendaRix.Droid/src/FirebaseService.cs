/*
 * Receives Firebase Cloud Messaging events and turns each incoming message into a local
 * notification that reopens MainActivity. OnMessageReceived reads optional redirect keys from the
 * data payload. It takes the title and body from the notification block when one is present, or
 * from the data otherwise. It passes these to SendLocalNotification, which attaches the redirect
 * extras only when both are non-empty.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Firebase.Iid;
using Firebase.Messaging;
using Android.Graphics;
using System;
using System.Linq;

namespace ZendaRix.Droid
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseService : FirebaseMessagingService
    {
        public override void OnNewToken(string token)
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            SendRegistrationToServer(token);
        }

        public void SendRegistrationToServer(string token)
        {
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);

            string page_name, page_url;

            // Both keys are read with the indexer, so if either is missing the catch resets both
            // to null; a page name without a URL is discarded too.
            try
            {
                page_name = message.Data["action_page_name"];
                page_url = message.Data["action_page_url"];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                page_name = null;
                page_url = null;
            }

            if (message.GetNotification() != null)
            {
                SendLocalNotification(message.GetNotification().Title, message.GetNotification().Body, page_name, page_url);
            }
            else
            {
                // TryGetValue leaves title or body null when the key is absent.
                message.Data.TryGetValue("title", out var title);
                message.Data.TryGetValue("body", out var body);

                SendLocalNotification(title, body, page_name, page_url);
            }
        }

        public void SendLocalNotification(string title, string body, string page_name, string page_url)
        {
            var intent = new Intent(this, typeof(MainActivity));
            // ClearTop removes activities above an existing MainActivity and restarts it, so its
            // OnCreate sees the redirect extras.
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.PutExtra("message", body);

            if (page_name != null && page_name != string.Empty)
            {
                if (page_url != null && page_url != string.Empty)
                {
                    intent.PutExtra("action_page_name", page_name);
                    intent.PutExtra("action_page_url", page_url);
                }
            }

            Random random = new Random();
            // A random request code keeps each PendingIntent distinct, so extras from an earlier
            // notification are not reused for this one.
            var pendingIntent = PendingIntent.GetActivity(this, random.Next(), intent, PendingIntentFlags.Immutable);

            var builder = new NotificationCompat.Builder(this, MainActivity.notificationChannelName)
              .SetContentTitle(title)
              .SetSmallIcon(Resource.Drawable.ic_stat_ic_notification)
              .SetContentText(body)
              .SetAutoCancel(true)
              .SetShowWhen(false)
              .SetContentIntent(pendingIntent);

            NotificationManager notificationManager = NotificationManager.FromContext(this);
            // The fixed id 0 makes each new notification replace the previous one instead of
            // stacking.
            notificationManager.Notify(0, builder.Build());
        }
    }
}
