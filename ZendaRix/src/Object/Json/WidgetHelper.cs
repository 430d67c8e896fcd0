using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using Newtonsoft.Json;
using static ZendaRix.Object.Json.MeteoObject;

namespace ZendaRix.Object.Json
{
    /// <summary>
    /// Données des widgets Android, qui tournent sans que l'application soit lancée : paramètres lus
    /// directement dans l'App.config embarqué, appels à l'API avec le client et la clé privée donnés.
    /// </summary>
    public class WidgetHelper
    {
        public static Dictionary<string, string> GetConfigs()
        {
            using (var stream = typeof(WidgetHelper).Assembly.GetManifestResourceStream("ZendaRix.App.config"))
            {
                return XDocument.Load(stream).Descendants("appSettings").Elements("add")
                    .ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"));
            }
        }

        /** Lignes de cotations (JSON [{PRODUIT, ECHEANCE, PRIX}]) de la requête queryType sur entityFilter pour idFilter */
        public static string GetQueryDS(string url, string customerName, string clePrivee, string entityFilter, string queryType, string idFilter, string queryParams)
        {
            var query = "&entityFilter=" + Uri.EscapeDataString(entityFilter) + "&queryType=" + Uri.EscapeDataString(queryType)
                + "&idFilter=" + Uri.EscapeDataString(idFilter) + (string.IsNullOrEmpty(queryParams) ? string.Empty : "&" + queryParams);
            return ApiClient.Send(HttpMethod.Get, GetUrl(url, customerName, query), null, clePrivee);
        }

        /** Commune du code INSEE, null si elle est inconnue */
        public static Commune GetCommuneByCodeInsee(string url, string customerName, string clePrivee, string codeInsee)
        {
            var json = ApiClient.Send(HttpMethod.Get, GetUrl(url, customerName, "&codeInsee=" + Uri.EscapeDataString(codeInsee ?? string.Empty)), null, clePrivee);
            return json == null ? null : JsonConvert.DeserializeObject<Commune>(json);
        }

        public static WeatherAllData GetMeteoByPosition(string url, string customerName, string clePrivee, double lat, double lon)
        {
            var query = "&lat=" + lat.ToString(CultureInfo.InvariantCulture) + "&lon=" + lon.ToString(CultureInfo.InvariantCulture);
            return JsonConvert.DeserializeObject<WeatherAllData>(ApiClient.Send(HttpMethod.Get, GetUrl(url, customerName, query), null, clePrivee));
        }

        private static string GetUrl(string url, string customerName, string query)
        {
            return url + "?CustomerName=" + Uri.EscapeDataString(customerName) + query;
        }
    }
}
