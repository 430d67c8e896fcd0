using System.Web;

namespace ZendaRix
{
    /// <summary>
    /// Requêtes de la connexion web (UrlWebLogin) qui ouvrent ou ferment la session du site.
    /// </summary>
    public class Cookies
    {
        public static string GetUrlSetCookie(string codeExtranet, string pwd, bool withCustomerName)
        {
            var query = "?CodeExtranet=" + HttpUtility.UrlEncode(codeExtranet)
                + "&Pwd=" + HttpUtility.UrlEncode(pwd)
                + "&MobileApp=" + App.CurrentDevice;

            if (withCustomerName)
                query += "&CustomerName=" + LoginPage.CustomerName;

            return query;
        }

        public static string GetUrlDeleteCookie()
        {
            return "?Deconnexion=true";
        }
    }
}
