using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PCLAppConfig;

namespace ZendaRix.Object
{
    /// <summary>
    /// Appels à l'API du site : URL lue dans les paramètres, client (CustomerName) et clé privée (en-tête TokenMobileApp).
    /// </summary>
    public class ApiClient
    {
        private static readonly HttpClient httpClient = new HttpClient();

        /** URL du paramètre settingKey avec le client choisi, suivie de query ("&Cle=valeur...") */
        public static string GetUrl(string settingKey, string query = "")
        {
            var customerName = LoginPage.CustomerName ?? ConfigurationManager.AppSettings["CustomerName"];
            return ConfigurationManager.AppSettings[settingKey] + "?CustomerName=" + Uri.EscapeDataString(customerName) + query;
        }

        /** Appel synchrone ; renvoie le texte de la réponse, null si la ressource est introuvable (404) */
        public static string Send(HttpMethod method, string url, object body = null, string clePrivee = null)
        {
            using (var response = httpClient.Send(NewRequest(method, url, body, clePrivee)))
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                    return null;

                response.EnsureSuccessStatusCode();
                using (var reader = new StreamReader(response.Content.ReadAsStream()))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public static async Task<string> SendAsync(HttpMethod method, string url, object body = null)
        {
            using (var response = await httpClient.SendAsync(NewRequest(method, url, body, null)))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        private static HttpRequestMessage NewRequest(HttpMethod method, string url, object body, string clePrivee)
        {
            var request = new HttpRequestMessage(method, url);
            request.Headers.Add("TokenMobileApp", clePrivee ?? ConfigurationManager.AppSettings["ClePrivee"]);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return request;
        }
    }
}
