/*
 * Application entry point that loads the settings, restores flags from stored files and picks the
 * first page. A remembered user whose last recorded visit is older than the TimeLogout setting is
 * logged out, and the logout notice is flagged with the elapsed time. A user still remembered with
 * simple credentials is logged in straight through WebViewLogin; otherwise the login page opens. A
 * site link opened in the app also returns to the login page, with the link kept in
 * urlRedirectMotDePasse.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PCLAppConfig;
using Xamarin.Forms;
using ZendaRix.Object.File;

namespace ZendaRix
{
    public class App : Application
    {
        public static bool CheatModeActivated = false;
        public static List<TabbedUrl> TabbedUrls = new List<TabbedUrl>();
        public static bool isDisplayLogout = false;
        public static double timeLogoutSec = 0;
        public static bool isDisplayLoginError = false;
        public static string urlRedirectMotDePasse = null;

        /// <summary>
        /// True only when the setting is exactly the lower-case text "true".
        /// </summary>
        public static bool AtysV19 => ConfigurationManager.AppSettings["AtysV19"] == "true";

        /** Nom de la plateforme passé au site par le paramètre MobileApp= */
        public static string CurrentDevice => Device.RuntimePlatform;

        public App()
        {
            // En premier : les autres statiques lisent les paramètres
            ConfigurationManager.Initialise(typeof(App).Assembly.GetManifestResourceStream("ZendaRix.App.config"));

            CheatModeActivated = FileManager.ReadStringWithFileName(FileList.CheatMode) != null;
            TabbedUrls = new List<TabbedUrl>();

            LoginPage.SETUP_USER_LOGIN_FILE();

            // Milliseconds since DateTime's year-1 origin, the same scale as the value stored in
            // DateLogout, so the difference below is elapsed local time. For example, values
            // 7,200,000 ms apart give 7200 s, and with TimeLogout set to 3600 the stored session
            // is reset.
            var milliSecondsNow = new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds;
            var dateLogout = FileManager.ReadStringWithFileName(FileList.DateLogout);
            if (LoginPage.userLogin != null && dateLogout != null)
            {
                var secondsSinceLastVisit = (milliSecondsNow - double.Parse(dateLogout)) / 1000;
                if (secondsSinceLastVisit > double.Parse(ConfigurationManager.AppSettings["TimeLogout"]))
                {
                    LoginPage.ResetFileStayConnectedAppli();
                    isDisplayLogout = true;
                    timeLogoutSec = secondsSinceLastVisit;
                }
            }

            var stayConnectedSimple = FileManager.ReadStringWithFileName(FileList.StayConnectedAppliSimple);
            if (LoginPage.userLogin != null && stayConnectedSimple != null)
            {
                // The visit time is written before logging in, so the next start measures its
                // timeout from this launch.
                FileManager.WriteStringWithFileName(FileList.DateLogout, milliSecondsNow.ToString());
                var login = JsonConvert.DeserializeObject<StayConnectedSimple>(stayConnectedSimple);
                // Comme après la connexion (LoginPage) : les onglets se chargent sans ouvrir de nouvelle page
                WebViewPage.isFirstLoading = true;
                MainPage = new WebViewLogin(login.CodeExtranet, login.Pwd);
            }
            else
            {
                MainPage = new LoginPage();
            }
        }

        /** Lien du site ouvert dans l'application (ex. e-mail de mot de passe) : page de connexion avec ce lien */
        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            urlRedirectMotDePasse = uri.ToString();
            MainPage = new LoginPage();
        }
    }
}
