namespace ZendaRix.Object.Json.Sitefinity
{
    using System;
    using System.Net;
    using System.IO;
    using PCLAppConfig;

    /// <summary>
    /// Static helpers that POST records to the remote notification history service. Each call
    /// blocks until the service answers.
    /// </summary>
    public class HistoNotifications
    {
        /// <summary>
        /// Sauvegarde la notification envoyé
        /// </summary>
        /// <param name="notificationSave">La notification à sauvegarder.</param>
        public static string PutNotificationsHisto(NotificationSave notificationSave)
        {
            // The service URL and the customer name both come from app settings. The customer name
            // is appended as the CustomerName query parameter.
            var url = ConfigurationManager.AppSettings["UrlPutNotificationsHisto"] + "?CustomerName=" + ConfigurationManager.AppSettings["CustomerName"];

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            // The service authenticates the app through this header, filled from the ClePrivee
            // setting.
            httpWebRequest.Headers.Add("TokenMobileApp", ConfigurationManager.AppSettings["ClePrivee"]);
            // The body must be written and the stream disposed before GetResponse is called, or
            // the request is not complete when it is sent.
            using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                // Newtonsoft uses the property names exactly as declared, so the service receives
                // id, titre, contenu and so on.
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(notificationSave);
                streamWriter.Write(json);
            }

            // GetResponse throws a WebException on an error status or network failure. It is not
            // caught here, so it reaches the caller.
            var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
            {
                // The raw response text is returned without being parsed.
                var result = streamReader.ReadToEnd();
                return result;
            }
        }

        /// <summary>
        /// Sauvegarde l'interaction d'un utilisateur avec la notification envoyé
        /// </summary>
        /// <param name="idNotif">ID de la notification</param>
        /// <param name="tiers">ID du tiers</param>
        public static string PutNotificationHistoEventUser(string idNotif, string tiers)
        {
            var url = ConfigurationManager.AppSettings["UrlPutNotificationHistoEventUser"] + "?CustomerName=" + ConfigurationManager.AppSettings["CustomerName"];

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            httpWebRequest.Headers.Add("TokenMobileApp", ConfigurationManager.AppSettings["ClePrivee"]);
            using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                // The JSON is built by hand. For example, idNotif "42" and tiers "T1" give
                // {"idNotif":"42","nomTiers":"T1"}.
                string json = "{" + string.Format("\"idNotif\":\"{0}\",\"nomTiers\":\"{1}\"", idNotif, tiers) + "}";
                streamWriter.Write(json);
            }

            var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
            {
                var result = streamReader.ReadToEnd();
                return result;
            }
        }

        /// <summary>
        /// Histo notification.
        /// </summary>
        public class NotificationSave
        {
            /// <summary>
            /// Id de la notification
            /// </summary>
            public string id { get; set; }

            /// <summary>
            /// Titre de la notification
            /// </summary>
            public string titre { get; set; }

            /// <summary>
            /// Contenu de la notification
            /// </summary>
            public string contenu { get; set; }

            /// <summary>
            /// Date d'envoi de la notification
            /// </summary>
            public string date { get; set; }

            /// <summary>
            /// Destinataires(s) de la notification
            /// </summary>
            public string destinataires { get; set; }

            /// <summary>
            /// Expéditeur de la notification
            /// </summary>
            public string expediteur { get; set; }

            /// <summary>
            /// Provenance de la notification
            /// </summary>
            public string provenance { get; set; }
            /// <summary>
            /// Customer de la notification
            /// </summary>
            public string societe { get; set; }
        }
    }
}
