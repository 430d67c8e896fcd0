/*
 * End-to-end scenarios that drive the app on a phone: Start or Login returns the phone, taps,
 * typed text and device commands such as "network off", "wait 31" or "scan" go through Tap, Type
 * and Do, and See and NotSee check the screen text each of these returns. Many steps also check
 * the files the app writes in its data directory through FileOf, and the back end's JSON through
 * Api, so each scenario depends on both the app and the site's test accounts. State that outlives
 * one start, such as the Google Play services status or the culture, is set back by a finally
 * block or a later line so that other tests see the default. Unread and Pushed derive expected
 * values from the notification API at the moment they are called.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace ZendaRix.Tests
{
    public class JobTests : AppTest
    {
        // Job 1: start without login, with a saved login (web re-login), and after a too old last visit.
        [Fact]
        public void Job01_Start()
        {
            var dir = NewDir();
            See(Start(dir).Screen(), "LoginPage", "CONNEXION");
            Login("AGRI01", dir: dir);
            See(Start(dir).Screen(), "WebViewPage « ACCUEIL »", "Connecté : DUPONT Jean");
            // DateLogout holds the last visit as milliseconds from DateTime ticks, which are
            // divided by 10,000, so 10,000 ticks give 1 ms; a visit 31 days back is expected to
            // count as too old.
            File.WriteAllText(Path.Combine(dir, "DateLogout"), ((long)TimeSpan.FromTicks(DateTime.Now.AddDays(-31).Ticks).TotalMilliseconds).ToString());
            See(Start(dir).Screen(), "LoginPage", "-- alerte : Session expirée --");
            // The status is changed on a shared instance, and the finally puts back Success so
            // that later starts in any test find Play services available.
            Android.Gms.Common.GoogleApiAvailability.Instance.Status = Android.Gms.Common.ConnectionResult.ServiceMissing;
            try { NotSee(See(Start().Screen(), "LoginPage"), "L'application a rencontré une erreur"); }
            finally { Android.Gms.Common.GoogleApiAvailability.Instance.Status = Android.Gms.Common.ConnectionResult.Success; }
        }

        // Job 2: login offline fails; with several accounts: welcome layout, duplicates by name dropped, files saved, web session, main screen.
        [Fact]
        public void Job02_Login()
        {
            var p = Start();
            Type(p, "Identifiant", "AGRI02");
            Type(p, "Mot de passe", "agri02");
            p.Do("network off");
            See(Tap(p, "CONNEXION"), "-- alerte : Erreur --", "Votre connexion ne permet pas l'accès à ce service.");
            Tap(p, "Ok");
            // With a slow network the tap is expected to stop on WebViewLogin's welcome screen,
            // and the home page only appears after "network on" and a 5 second wait.
            p.Do("network slow 5");
            See(Tap(p, "CONNEXION"), "WebViewLogin", "Bienvenue M. MARTIN Paul", Cfg["MessageDeBienvenue"]);
            p.Do("network on");
            See(p.Do("wait 5"), "WebViewPage « ACCUEIL »", "Connecté : MARTIN Paul");
            // Assert.Equal on sequences also checks the order, so the saved account list must be
            // 1002 then 1003, and the current account saved next to it is the first one, 1002.
            Assert.Equal(new[] { "1002", "1003" }, JsonNode.Parse(FileOf(p, "StayConnectedAppliMultiUsers")).AsArray().Select(u => (string)u["ID"]));
            Assert.Equal("1002", (string)JsonNode.Parse(FileOf(p, "StayConnectedAppli"))["ID"]);
            Assert.Contains("\"AGRI02\"", FileOf(p, "StayConnectedAppliSimple"));
        }

        // Job 3: login screen extras: web pages, public site, customer choice, developer mode fast connection, stay connected.
        [Fact]
        public void Job03_LoginScreenExtras()
        {
            var p = Start();
            See(Tap(p, "Mot de passe oublié ?"), "titre : Mot de passe oublié", "Saisissez votre code extranet");
            // Each web page opened from the login screen is closed with Retour before the next
            // link is tapped, so every tap starts from LoginPage.
            See(Tap(p, "Retour"), "LoginPage");
            See(Tap(p, "Présentation de l'application"), "titre : Présentation de l'application");
            Tap(p, "Retour");
            See(Tap(p, "Nous contacter"), "titre : Contact");
            Tap(p, "Retour");
            See(Tap(p, "Site public"), "Navigateur ouvert : " + Cfg["UrlSitePublic"]);
            // The picker's label shows the current company; choosing MAGNESA is expected to be
            // written as plain text to the Entreprise file.
            Tap(p, "liste : GALNOLIO");
            Tap(p, "MAGNESA");
            Assert.Equal("MAGNESA", FileOf(p, "Entreprise"));
            // The fast connection must be absent before DevModeOn, so the later
            // Technico-commercial choice proves the developer mode turned it on.
            NotSee(p.Screen(), "Connexion rapide");
            DevModeOn(p);
            Tap(p, "liste :  ▾");
            See(Tap(p, "Technico-commercial"), "saisie « Identifiant » : ATC01");
            // The stay-connected switch is turned on, yet after this fast connection FileOf is
            // expected to give null for StayConnectedAppli and StayConnectedAppliSimple must not
            // contain the lowercase text atc01.
            Tap(p, "interrupteur : oui");
            See(Tap(p, "CONNEXION"), "Connecté : ROUSSEL Marc");
            Assert.Null(FileOf(p, "StayConnectedAppli"));
            Assert.DoesNotContain("atc01", FileOf(p, "StayConnectedAppliSimple"));
            See(Tap(p, "☰ menu"), "MAGNESA");
        }

        // Job 4: main screen: home and tabs by user type, tab bar on pages pushed over the tabs, back to the home tab, unread notification icon.
        [Fact]
        public void Job04_MainScreen()
        {
            // Unique keeps the notification title distinct from other runs against the same back
            // end; it is sent for 1001, DUPONT Jean's account, before login so that the tool icon
            // shows IconNotifTopExist.
            var id = Unique();
            Notify(id, "Avis " + id, "1001");
            var p = Login("AGRI01");
            // Stars mark the selected tab in the tab line.
            See(p.Screen(), "onglets : [4] *ACCUEIL*  [5] COTATIONS  [6] MÉTÉO", "outil « Notifications » [IconNotifTopExist]");
            See(Tap(p, "MÉTÉO"), "*MÉTÉO*", "titre : Météo agricole");
            Tap(p, "ACCUEIL");
            // A page pushed over the tabs still lists the three tab titles, which is how the tab
            // bar is checked here.
            See(Tap(p, "lien « Mes documents »"), "titre : Mes documents", "« ACCUEIL »", "« COTATIONS »", "« MÉTÉO »");
            See(Tap(p, "« COTATIONS »"), "*COTATIONS*", "titre : Cotations");
            // A fresh login starts again from the home tab before the push is tried.
            p = Login("AGRI01");
            p.Do($"push topic=1001 title=Doc body=Voir action_page_name=MES_DOCUMENTS action_page_url={Site}/extranet/documents");
            See(p.Do("notification"), "WebViewPage « MES_DOCUMENTS »");
            // Back from the notification's page returns to the home tab showing the Url setting,
            // not to COTATIONS where the previous phone was left.
            See(p.Do("back"), "*ACCUEIL*", "page web : " + Cfg["Url"], "Connecté : DUPONT Jean");
            // An ATC user gets the TC home and a NOTIFICATIONS tab in place of MÉTÉO.
            See(Login("ATC01").Screen(), "WebViewPage « ACCUEIL TC »", "[4] *ACCUEIL TC*  [5] COTATIONS  [6] NOTIFICATIONS");
        }

        // Job 5: menu: user block, allowed pages, child pages, basket, version, logout.
        [Fact]
        public void Job05_Menu()
        {
            var p = Login("AGRI01");
            // The star after ACCUEIL marks the current page in the menu.
            var s = See(Tap(p, "☰ menu"), "M. DUPONT Jean Mes informations", "ACCUEIL *", "COTATIONS", "MÉTÉO AGRICOLE", "MES DOCUMENTS", "MON PANIER", "V 1.4.0", "Déconnexion");
            NotSee(s, "ESPACE TECHNICO-COMMERCIAL", "ACTUALITÉS", "DEVELOPPEMENT");
            See(Tap(p, "Mes informations"), "Code : C1001");
            Tap(p, "☰ menu");
            // Expand opens the child pages of MES DOCUMENTS, where ARCHIVES is expected to stay
            // hidden for this user.
            NotSee(See(Expand(p, "MES DOCUMENTS"), "FACTURES", "RELEVÉS"), "ARCHIVES");
            See(Tap(p, "RELEVÉS"), "WebViewPage « RELEVÉS »", "titre : Relevés");
            See(Menu(p, "MON PANIER"), "Votre panier est vide.");
            See(Menu(p, "COTATIONS"), "*COTATIONS*");
            See(Menu(p, "Déconnexion"), "LoginPage");
            // After a logout the file holds the text "null", whereas FileOf gives null where
            // nothing was saved, as checked in Job 3.
            Assert.Equal("null", FileOf(p, "StayConnectedAppli"));
        }

        // Job 6: staff act as a customer (home and PDF); a multi-account login switches account (menu, first link, site), kept for the next start.
        [Fact]
        public void Job06_ActAsCustomerAndSwitchAccount()
        {
            var p = Login("ATC01");
            Tap(p, "☰ menu");
            Tap(p, "liste :  ▾");
            // The chosen customer's ID is expected in the screen text as DalvorioListIDTiers=1001.
            See(Tap(p, "DUPONT Jean (C1001)"), "DalvorioListIDTiers=1001", "Client : DUPONT Jean");
            See(Tap(p, "lien « Relevé de compte (PDF) »"), "Client : DUPONT Jean (C1001)");
            // A new directory is kept here so that Start(dir) below finds the account switch saved
            // by this login.
            var dir = NewDir();
            p = Login("AGRI02", dir: dir);
            Tap(p, "☰ menu");
            Tap(p, "liste : M. MARTIN Paul");
            See(Tap(p, "GAEC MARTIN"), "Connecté : GAEC MARTIN");
            See(Tap(p, "☰ menu"), "« GAEC MARTIN Mes informations »");
            // Back closes the menu before the home page link is tapped.
            p.Do("back");
            See(Tap(p, "lien « Relevé de compte (PDF) »"), "PdfPage", "Client : GAEC MARTIN (C1003)");
            // The switch is saved as the current account, so the next start in the same directory
            // keeps 1003.
            Assert.Equal("1003", (string)JsonNode.Parse(FileOf(p, "StayConnectedAppli"))["ID"]);
            p = Start(dir);
            See(p.Screen(), "Connecté : GAEC MARTIN");
            See(Tap(p, "COTATIONS"), "| Betterave ");
            See(Tap(p, "☰ menu"), "GAEC MARTIN Mes informations");
            // A new Login without that directory is expected to use the first account, MARTIN
            // Paul, again.
            p = Login("AGRI02");
            See(p.Screen(), "Connecté : MARTIN Paul");
            See(Tap(p, "☰ menu"), "« M. MARTIN Paul Mes informations »");
        }

        // Job 7: web navigation: other site page, outside link, pull to refresh, load time-out with Attendre / Recharger.
        [Fact]
        public void Job07_WebNavigation()
        {
            var p = Login("AGRI01");
            See(Tap(p, "lien « Mes documents »"), "WebViewPage « MES DOCUMENTS »", "titre : Mes documents");
            // A link outside the site is handed to the browser.
            See(p.Do("link https://www.example.org/"), "Navigateur ouvert : https://www.example.org/");
            // Loads now take 60 s: the first 31 s wait passes the time-out and shows its message,
            // Attendre hides it, and the second 31 s wait brings the total to 62 s, past the 60 s
            // load, so the page appears.
            p.Do("network slow 60");
            See(Tap(p, "(tirer pour actualiser)"), "(chargement…)");
            See(p.Do("wait 31"), Cfg["MessageLoadTimeOut"]);
            NotSee(Tap(p, "Attendre"), Cfg["MessageLoadTimeOut"]);
            See(p.Do("wait 31"), "titre : Mes documents");
            Tap(p, "lien « Relevés »");
            // The Relevés link times out the same way; with the network back on, Recharger must
            // load it fully, leaving no "(chargement" text.
            See(p.Do("wait 31"), Cfg["MessageLoadTimeOut"]);
            p.Do("network on");
            NotSee(See(Tap(p, "Recharger"), "titre : Relevés"), "(chargement");
        }

        // Job 8: PDF viewer: downloaded for the user, shown, shared as a file, printed, Retour.
        [Fact]
        public void Job08_PdfViewer()
        {
            var p = Login("AGRI01");
            See(Tap(p, "lien « Relevé de compte (PDF) »"), "PdfPage « LECTEUR DE PDF »", "Client : DUPONT Jean (C1001)");
            // The download is expected at releve.pdf in the phone's data directory, and the share
            // sheet is given that path.
            var file = Path.Combine(p.DataDirectory, "releve.pdf");
            See(Tap(p, "« download »"), "Partage : « Partager » " + file);
            // A PDF file begins with the %PDF signature, which shows real PDF bytes were saved.
            Assert.StartsWith("%PDF", File.ReadAllText(file));
            See(Tap(p, "download_print"), "(imprimé : releve)");
            See(Tap(p, "Retour"), "WebViewPage « ACCUEIL »");
            // A direct link to a .pdf on the site is expected to open PdfPage for the same
            // customer.
            See(p.Do($"link {Site}/docs/releve.pdf"), "PdfPage", "Client : DUPONT Jean (C1001)");
            Tap(p, "Retour");
            p.Do("network off");
            // With no network the PDF link must end in an error alert, not in the app's generic
            // error message.
            NotSee(See(Tap(p, "lien « Relevé de compte (PDF) »"), "-- alerte : Erreur --"), "L'application a rencontré une erreur");
        }

        // Job 9: barcodes: camera permission, product scan (quantity by pack, no typing) into a quick order, generic scanner into a search.
        [Fact]
        public void Job09_Barcodes()
        {
            var p = Login("AGRI01");
            // Without the camera permission the first tap only asks for it and the home page
            // stays.
            See(Tap(p, "lien « Commande rapide par codes-barres »"), "Permission demandée : android.permission.CAMERA", "WebViewPage « ACCUEIL »");
            p.Do("grant CAMERA");
            See(Tap(p, "lien « Commande rapide par codes-barres »"), "ScanQrCodePage");
            // The quantity starts at the pack size, 2.5 for this 2.5 L can; the "no typing" rule
            // is checked by "] nombre" being absent from the screen.
            var s = See(p.Do("scan 3760123450010"), "Désherbant Glyphéo 360 - bidon 2,5 L", "nombre : 2.5 ");
            Assert.DoesNotContain("] nombre", s);
            // + and − step by the pack size: 2.5 gives 5, then back to 2.5.
            See(Tap(p, "« + »"), "nombre : 5 ");
            See(Tap(p, "« − »"), "nombre : 2.5 ");
            Tap(p, "Scan_IconValider");
            // Terminer writes each article as ID,quantity with V for the decimal point, so 2.5
            // becomes 2V5.
            See(Tap(p, "Terminer"), "commande-rapide?indexCatalogue=produits&wordsMode=0&searchQuery=3760123450010,2V5&searchId=3",
                "| Désherbant Glyphéo 360 - bidon 2,5 L 3760123450010 2.5");
            p.Do("back");
            See(Tap(p, "lien « Rechercher un produit par code-barre »"), "ZXingScannerPage");
            See(p.Do("scan 3760123450041"), "recherche?search=3760123450041", "Ficelle agricole 400 m (3760123450041)");
        }

        // Job 10: notification history: unread count, filter, mark one / all read (recorded at the back end), open its page.
        [Fact]
        public void Job10_NotificationHistory()
        {
            var id = Unique();
            // Two notifications go to account 1006 (AGRI04); only the first carries a linked page,
            // the Cotations URL.
            Notify(id + "a", "Récolte " + id, "1006", "Cotations", Cfg["UrlCotations"]);
            Notify(id + "b", "Silo " + id, "1006");
            var p = Login("AGRI04");
            See(Tap(p, "outil « Notifications »"), Unread("1006"));
            Tap(p, "Silo " + id);
            // After notif_non_lu the back end's history must record the item as read, not only the
            // screen.
            var s = Tap(p, "notif_non_lu");
            Assert.True((bool)Histo("1006", id + "b")["IsLu"]);
            // The read item is expected to be hidden from the list until the "non lues uniquement"
            // filter is tapped, after which it shows again.
            NotSee(See(s, Unread("1006")), "Silo " + id);
            See(Tap(p, "non lues uniquement"), "Silo " + id);
            Tap(p, "Récolte " + id);
            // lien_notif opens the notification's linked page, which selects the COTATIONS tab.
            See(Tap(p, "lien_notif"), "*COTATIONS*");
            Tap(p, "outil « Notifications »");
            See(Tap(p, "Tout marquer comme lu"), "Aucune notification non lu", "[IconNotifTop]");
            // Every history item of 1006 must be read after "Tout marquer comme lu", including
            // older items from other runs.
            Assert.All(Api("/api/notifications/histo?IdTiers=1006").AsArray(), n => Assert.True((bool)n["IsLu"]));
        }

        /// <summary>
        /// Counts the history items of the account whose IsLu is false at the time of the call and
        /// builds the expected label: 0 gives "Aucune notification non lu", 1 gives "1 notification
        /// non lu", 3 gives "3 notifications non lus"; it must be called after the back end
        /// changed, since the count is not kept.
        /// </summary>
        static string Unread(string idTiers)
        {
            int n = Api("/api/notifications/histo?IdTiers=" + idTiers).AsArray().Count(h => !(bool)h["IsLu"]);
            return n == 0 ? "Aucune notification non lu" : n == 1 ? "1 notification non lu" : n + " notifications non lus";
        }

        /// <summary>
        /// Single throws when no pushed message, or more than one, has this title, which is why
        /// every title here carries a Unique id.
        /// </summary>
        static JsonNode Pushed(string title) => Api("/api/notifications/push").AsArray().Single(n => (string)n["title"] == title);

        // Job 11: staff send a notification with a linked page to selected customers, then to everyone; the developer's send page.
        [Fact]
        public void Job11_SendNotifications()
        {
            var id = Unique();
            // DevModeOn returns the phone it was given, so the developer mode is on before this
            // login and the DEVELOPPEMENT menu used below is available.
            var p = Login("ATC01", p: DevModeOn(Start()));
            Tap(p, "NOTIFICATIONS");
            Type(p, "Titre", "Gel " + id);
            Type(p, "Contenu", "Rentrez le matériel");
            // The linked page chosen here is checked later in the back end's history as the
            // UrlMeteo setting.
            Tap(p, "edit_page");
            See(Tap(p, "Météo agricole"), "Météo agricole");
            Tap(p, "SUIVANT");
            // Typing "dup" in the customer field filters the list, so BERNARD Luc disappears.
            NotSee(See(Type(p, "Agriculteurs", "dup"), "DUPONT Jean C1001"), "BERNARD Luc");
            See(Tap(p, "DUPONT Jean C1001"), "1 agriculteur sélectionné");
            // The filter is cleared before select_all, which then reports all 5 customers.
            Type(p, "Agriculteurs", "");
            See(Tap(p, "select_all"), "5 agriculteurs sélectionnés");
            See(Tap(p, "deselect_all"), "0 agriculteur sélectionné");
            Tap(p, "MARTIN Paul C1002");
            See(Tap(p, "ENVOYER"), "Notification envoyée à :");
            Tap(p, "Ok");
            // A send to selected customers uses each customer's ID as the push topic, here 1002.
            Assert.Equal("1002", (string)Pushed("Gel " + id)["topic"]);
            var h = Api("/api/notifications/histo?IdTiers=1002").AsArray().Single(n => (string)n["Titre"] == "Gel " + id);
            Assert.Equal(Cfg["UrlMeteo"], (string)h["PageUrl"]);
            Tap(p, "fleche_left");
            Tap(p, "Tous les utilisateurs");
            Type(p, "Titre", "Tous " + id);
            See(Tap(p, "ENVOYER"), "Notification envoyée à tous les utilisateurs");
            Tap(p, "Ok");
            // A send to all users uses the topic "all".
            Assert.Equal("all", (string)Pushed("Tous " + id)["topic"]);
            Tap(p, "☰ menu");
            Expand(p, "DEVELOPPEMENT");
            Tap(p, "NOTIFICATIONS DALVORIO");
            Type(p, "Titre", "Dev " + id);
            Type(p, "Contenu", "Essai");
            Tap(p, "ENVOYER");
            Assert.Equal("all", (string)Pushed("Dev " + id)["topic"]);
            Assert.Contains(Api("/api/notifications/histo?IdTiers=1001").AsArray(), n => (string)n["Titre"] == "Dev " + id);
            p.Do("network off");
            // With no network the send must raise an alert named after
            // SendTemplateNotificationAsync.
            See(Tap(p, "ENVOYER"), "-- alerte : Erreur SendTemplateNotificationAsync --");
        }

        // Job 12: developer menu: URL display kept across starts, open another app (store, then launched); "dev" topic.
        [Fact]
        public void Job12_DeveloperMenu()
        {
            var dir = NewDir();
            // The developer mode is turned on in a kept directory, so the restart below can show
            // whether the URL display setting survived.
            var p = Login("AGRI01", p: DevModeOn(Start(dir)));
            See(p.Do("push topic=dev title=Dev body=Essai"), "Message push reçu");
            Tap(p, "☰ menu");
            Expand(p, "DEVELOPPEMENT");
            See(Tap(p, "DEV MENU"), "bouton « Désactivé »");
            See(Tap(p, "Désactivé"), "bouton « Activé »");
            // Switching the URL display on is expected to write "true" to the DisplayUrl file.
            Assert.Equal("true", FileOf(p, "DisplayUrl"));
            Type(p, "saisie :", "parcelle");
            // While the other app is not installed the tap opens its store page; after "install"
            // the same tap launches it.
            See(Tap(p, "Ouvrir une autre application"), "Play Store ouvert : market://details?id=" + Cfg["Farmleap_package_Android"]);
            p.Do("install " + Cfg["Farmleap_package_Android"]);
            See(Tap(p, "Ouvrir une autre application"), "Application lancée : " + Cfg["Farmleap_package_Android"]);
            // After a restart in the same directory the home URL with ?MobileApp=Android is
            // expected on its own line, followed by a load time in ms.
            var s = See(Start(dir).Screen(), "\n" + Cfg["Url"] + "?MobileApp=Android\n");
            Assert.Matches(@"\n\d+ ms\n", s);
        }

        // Job 13: push: topics subscribed at login, a message shown as a notification that opens its page, topics removed at logout.
        [Fact]
        public void Job13_Push()
        {
            var p = Login("AGRI01");
            // Values with spaces are quoted in the push command.
            See(p.Do($"push topic=1001 title=Gel body=\"Alerte gel\" action_page_name=\"MES DOCUMENTS\" action_page_url={Site}/extranet/documents"),
                "Message push reçu", "• Gel : Alerte gel");
            See(p.Do("notification"), "WebViewPage « MES DOCUMENTS »", "titre : Mes documents");
            See(p.Do("push topic=all title=Info body=Tous"), "Message push reçu");
            // A push with only action_page_name, without title or body, is still received but must
            // add no list line and cause no error.
            NotSee(See(p.Do("push topic=1001 action_page_name=COTATIONS"), "Message push reçu"), "• COTATIONS", "L'application a rencontré une erreur");
            Menu(p, "Déconnexion");
            // Logout is expected to unsubscribe the account's topic, so a later push to 1001 is
            // refused.
            See(p.Do("push topic=1001 title=Gel body=Encore"), "sujet « 1001 » non abonné");
        }

        // Job 14: prices widget: not connected, the user's rows, offline keeps them, tap opens COTATIONS, refresh.
        [Fact]
        public void Job14_PricesWidget()
        {
            var p = Start();
            See(p.Do("widget cotations"), "tv_notconnected: Connectez-vous");
            Login("AGRI01", p: p);
            // The expected rows come from the same widget query with the CotationsQueryParams
            // setting, so the check follows the back end's current prices.
            var rows = Api("/api/widgets/queryds?entityFilter=Marches&queryType=cotations&idFilter=1001&" + Cfg["CotationsQueryParams"]).AsArray();
            var s = See(p.Do("widget cotations"), $"sv_cotations: {rows.Count} ligne(s)");
            // The expected price turns the comma into a point and € into a space, then appends €,
            // so "245,00€" becomes "245.00 €".
            foreach (var r in rows) See(s, $"- {r["PRODUIT"]} | {r["ECHEANCE"]} | {((string)r["PRIX"]).Replace(',', '.').Replace('€', ' ')}€");
            // The update time is shown as two digit day/month and hour:minute.
            Assert.Matches(@"tv_MAJ: MAJ: \d\d/\d\d \d\d:\d\d", s);
            p.Do("network off");
            // With no network the widget must still show the rows it already had.
            See(p.Do("widget cotations"), $"sv_cotations: {rows.Count} ligne(s)");
            p.Do("network on");
            See(p.Do("widget cotations tap header_Cotations"), "*COTATIONS*", "titre : Cotations");
            Menu(p, "Déconnexion");
            // After logout even a refresh shows the not connected text.
            See(p.Do("widget cotations tap img_Refresh"), "tv_notconnected: Connectez-vous");
        }

        // Job 15: weather widget: the user's commune, today, next two days, day rows, offline cache, errors, tap, refresh.
        [Fact]
        public void Job15_WeatherWidget()
        {
            var p = Start();
            See(p.Do("widget meteo"), "error_meteo_widget_config: Météo indisponible");
            Login("AGRI01", p: p);
            // GeoPoint2D is "lat,lon" text, split into the two query values for the weather call.
            var geo = ((string)Api("/api/widgets/commune?codeInsee=51454")["GeoPoint2D"]).Split(',');
            var days = Api($"/api/widgets/meteo?lat={geo[0]}&lon={geo[1]}")["WeathersDaily"].AsArray();
            // R rounds a daily value as Math.Round does, to the even neighbour on .5, so 12.5
            // gives 12 and 13.5 gives 14.
            string R(JsonNode d, string k) => Math.Round((double)d[k]).ToString();
            // Tomorrow's short French day name loses its trailing dot and gets a capital first
            // letter, so "mar." becomes "Mar".
            var d1 = DateTime.Today.AddDays(1).ToString("ddd", new CultureInfo("fr-FR")).TrimEnd('.');
            var s = See(p.Do("widget meteo"), "text_banner_meteo: Reims", $"text_temperature_max_meteo: {R(days[0], "TemperatureMax")}°C",
                $"text_humidity: {R(days[0], "HumiditeMoy")}%", $"text_pression: {R(days[0], "PressionMoy")}hPa", $"text_precipitation: {R(days[0], "PrecipitationTotal")}mm",
                $", {R(days[0], "VitesseDuVentMoy")}km/h", "imageView_today: [image icone_utilisateur_", "imageCrenauxToday: [image ic_" + ((bool)days[0]["CrenauxDePulverisation"] ? "check" : "clear"),
                "textLigne2ColonnePrevision1: " + char.ToUpper(d1[0]) + d1.Substring(1), $"textLigneMaxColonnePrevision2: {R(days[2], "TemperatureMax")}°C",
                $"lv_meteo_days: {days.Count} ligne(s)", "- Aujourd'hui | ", "- Demain | ");
            // The wind direction is one to three letters among N, E, S and O.
            Assert.Matches(@"text_vent: [NESO]{1,3}, ", s);
            // The widget must show the same values under a German culture; the culture is then set
            // back to the phone's locale so later steps and tests use it.
            Android.OS.PhoneOS.Invoke(() => CultureInfo.CurrentCulture = new CultureInfo("de-DE"));
            See(p.Do("widget meteo"), "text_banner_meteo: Reims", $"text_temperature_max_meteo: {R(days[0], "TemperatureMax")}°C");
            Android.OS.PhoneOS.Invoke(() => CultureInfo.CurrentCulture = Android.OS.PhoneOS.Locale);
            p.Do("network off");
            // With no network a refresh must keep the cached commune and day list.
            See(p.Do("widget meteo tap refresh_button_meteo"), "text_banner_meteo: Reims", "lv_meteo_days");
            p.Do("network on");
            See(p.Do("widget meteo tap layoutRoot"), "*MÉTÉO*", "titre : Météo agricole");
            // AGRI04 is expected to get the unavailable weather message.
            See(Login("AGRI04").Do("widget meteo"), "error_meteo_widget_config: Météo indisponible");
        }

        // Job 16: an app link of the site opens the app on the login screen with that page shown.
        [Fact]
        public void Job16_AppLink()
        {
            var link = "https://www.magnesa.com/motdepasse?CodeExtranet=AGRI01";
            // Start without a directory, opened by the link, must land on the password page with
            // that exact URL.
            See(Start(null, link).Screen(), "WebViewMotDePassePage « MOT DE PASSE OUBLIÉ? »", "page web : " + link);
            var p = Start();
            // Opening the same link on a running app shows the same page, and Retour goes back to
            // LoginPage.
            See(p.Do("open " + link), "MOT DE PASSE OUBLIÉ?", "page web : " + link);
            See(Tap(p, "Retour"), "LoginPage");
        }
    }
}
