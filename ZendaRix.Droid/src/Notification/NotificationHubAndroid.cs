/*
 * Registers with the Xamarin.Forms DependencyService an Android implementation that subscribes to
 * and unsubscribes from Firebase Cloud Messaging topics, one topic per tag in the given list.
 */
using ZendaRix.Object.Notification;
using Firebase.Messaging;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

[assembly:Dependency(typeof(ZendaRix.Droid.Notification.NotificationHubAndroid))]
namespace ZendaRix.Droid.Notification
{
    public class NotificationHubAndroid : INotificationHub
    {
        public NotificationHubAndroid()
        {
        }
        public static string tokenFirebase = "";
        public void SubscribeTags(List<string> tags)
        {
            // Each tag has its own try block, so a tag that throws is skipped silently and the
            // remaining tags are still processed.
            foreach (var item in tags)
            {
                try
                {
                    FirebaseMessaging.Instance.SubscribeToTopic(item);

                }
                catch (Exception)
                {

                }
                
            }
        }

        public void UnsubscribeTags(List<string> tags)
        {
            // As in SubscribeTags, a failing tag is dropped without stopping the loop.
            foreach (var item in tags)
            {
                try
                {
                    FirebaseMessaging.Instance.UnsubscribeFromTopic(item);

                }
                catch (Exception)
                {

                }
            }
        }


    }

}
