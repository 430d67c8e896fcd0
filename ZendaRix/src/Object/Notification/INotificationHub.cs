/*
 * Platform contract for subscribing to and unsubscribing from push-notification tags, one list at
 * a time.
 */
using System.Collections.Generic;

namespace ZendaRix.Object.Notification
{
    public interface INotificationHub
    {
        void SubscribeTags(List<string> tags);

        void UnsubscribeTags(List<string> tags);
    }
}
