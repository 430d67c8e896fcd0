using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using Newtonsoft.Json;
using ZendaRix.Object.Json.Sitefinity;

namespace ZendaRix.Object.Notification
{
    /// <summary>
    /// Historique des notifications reçues par l'utilisateur connecté.
    /// </summary>
    public class HistoNotifsHelper
    {
        public static List<HistoNotif> HistoNotifs = null;

        /** Recharge l'historique du tiers (liste vide si le site ne répond pas ou ne renvoie rien) */
        public static void RefreshHistoNotifs(string userId)
        {
            try
            {
                var json = ApiClient.Send(HttpMethod.Get, ApiClient.GetUrl("UrlApiHistoNotifications", "&IdTiers=" + Uri.EscapeDataString(userId)));
                HistoNotifs = JsonConvert.DeserializeObject<List<HistoNotif>>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) ?? new List<HistoNotif>();
            }
            catch (Exception)
            {
                HistoNotifs = new List<HistoNotif>();
            }
        }

        /** Enregistre sur le site la lecture de la notification par l'utilisateur */
        public static void ChangeHistoNotifToLu(HistoNotif notif)
        {
            notif.IsLu = true;
            HistoNotifications.PutNotificationHistoEventUser(notif.Id, LoginPage.userLogin.ID);
        }
    }

    public class HistoNotif
    {
        public string Id { get; set; }
        public string Titre { get; set; }
        public string Contenu { get; set; }
        /** Date d'envoi "yyyy-MM-ddTHH:mm:ss" */
        public string Date { get; set; }
        public bool IsLu { get; set; }
        public string PageName { get; set; }
        public string PageUrl { get; set; }

        public DateTime ConvertDate => DateTime.ParseExact(Date, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
    }
}
