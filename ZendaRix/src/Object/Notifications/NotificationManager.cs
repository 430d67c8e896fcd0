/*
 * Sends push notifications through the site's API. SendNotificationV2 posts one NotificationPOST
 * that carries both the push data and its history fields, in a single synchronous call.
 * SendTemplateNotificationAsync posts the push to one topic and then writes the history entry
 * itself, taking the sender from the logged-in user and the company from the AppName setting.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using PCLAppConfig;
using ZendaRix.Object.Json.Sitefinity;

namespace ZendaRix.Object.Notifications
{
    /// <summary>
    /// Envoi des notifications push par le site.
    /// </summary>
    public class NotificationManager
    {
        /** Envoi aux topics (liste séparée par des virgules) et enregistrement dans l'historique */
        public static string SendNotificationV2(NotificationPOST notification)
        {
            // Returns the response body as text, without parsing it.
            return ApiClient.Send(HttpMethod.Post, ApiClient.GetUrl("UrlApiSendNotification"), notification);
        }

        /** Envoi au tag (topic) puis enregistrement dans l'historique */
        public static async Task SendTemplateNotificationAsync(string idNotif, string title, string content, string tag)
        {
            // pageName and pageUrl are sent empty, so this push points to no page.
            await ApiClient.SendAsync(HttpMethod.Post, ApiClient.GetUrl("UrlApiPush"), new
            {
                idNotif,
                title,
                content,
                topic = tag,
                pageName = string.Empty,
                pageUrl = string.Empty
            });

            // This runs only after the push request completes, so if the push throws, no history
            // is written. LoginPage.userLogin must be set, or reading Nom_Prenom throws. The date
            // is local time with no offset, to the second.
            HistoNotifications.PutNotificationsHisto(new HistoNotifications.NotificationSave
            {
                id = idNotif,
                titre = title,
                contenu = content,
                date = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                destinataires = tag,
                expediteur = LoginPage.userLogin.Nom_Prenom,
                provenance = "Application Mobile",
                societe = ConfigurationManager.AppSettings["AppName"]
            });
        }

        /// <summary>
        /// The histo* fields let one request carry the history data as well, where the template
        /// method needs two steps.
        /// </summary>
        public class NotificationPOST
        {
            public string idNotif { get; set; }
            public string title { get; set; }
            public string content { get; set; }
            public string histoDestinataires { get; set; }
            public string histoExpediteur { get; set; }
            public string histoProvenance { get; set; }
            public string histoSociete { get; set; }
            public string topic { get; set; }
            public string pageName { get; set; }
            public string pageUrl { get; set; }
        }
    }
}
