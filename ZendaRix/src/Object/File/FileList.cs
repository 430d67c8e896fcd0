/*
 * Names of the local files read and written through FileManager, shared by the app and its widgets
 * so that both address the same file.
 */
namespace ZendaRix.Object.File
{
    public class FileList
    {
        /** Utilisateur connecté (UserObject en JSON), lu aussi par les widgets */
        public const string StayConnectedAppli = "StayConnectedAppli";

        public const string StayConnectedAppliMultiUsers = "StayConnectedAppliMultiUsers";
        public const string StayConnectedAppliSimple = "StayConnectedAppliSimple";
        public const string UserContact = "UserContact";
        public const string Entreprise = "Entreprise";
        /// <summary>
        /// Holds milliseconds as text, compared with the current time at start-up to expire the
        /// session.
        /// </summary>
        public const string DateLogout = "DateLogout";
        public const string CheatMode = "CheatMode";
        public const string CacheConnexionEnTantQue = "CacheConnexionEnTantQue";
        public const string DisplayUrl = "DisplayUrl";
        /// <summary>
        /// Holds a serialized tuple of the refresh label and the quotation JSON, reused when the
        /// widget updates offline.
        /// </summary>
        public const string WIDGET_FILE_COTATION = "WidgetFileCotation";
        public const string LastResult = "LastResult";
    }
}
