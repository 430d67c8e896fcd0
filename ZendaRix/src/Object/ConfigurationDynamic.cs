using System.Collections.Specialized;
using PCLAppConfig;

namespace ZendaRix.Object
{
    public class ConfigurationDynamic
    {
        public static NameValueCollection AppSettings => ConfigurationManager.AppSettings;

        /** Page d'accueil et pages du menu selon le profil extranet de l'utilisateur */
        public static bool RedirectHomePageByProfile()
        {
            return AppSettings["RedirectHomePageByProfile"] == "true";
        }
    }
}
