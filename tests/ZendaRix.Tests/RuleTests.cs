/*
 * Rule-level tests: some call app members directly (UserObject, PageObject, LoginPage, MainPage,
 * WidgetMeteo) and the others drive a phone to check one rule each. Settings come from the
 * App.config embedded in the app assembly. Tests that change RedirectHomePageByProfile or
 * LoginPage's static user fields restore them with ResetSettings in a finally block, because those
 * statics are shared by every other test. Expected URLs and tabs are read from the same settings
 * through Cfg, so they follow the configuration rather than fixed text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PCLAppConfig;
using Xunit;
using ZendaRixDevice;
using ZendaRix.Droid.Widgets.Meteo;
using Drawable = ZendaRix.Droid.Resource.Drawable;

namespace ZendaRix.Tests
{
    public class RuleTests : AppTest
    {
        /// <summary>
        /// Reloads the embedded App.config, which drops any AppSettings change, and puts the static
        /// user type back to Agris with no logged-in user; the tests below call it first and in
        /// their finally blocks.
        /// </summary>
        static void ResetSettings()
        {
            ConfigurationManager.Initialise(typeof(App).Assembly.GetManifestResourceStream("ZendaRix.App.config"));
            LoginPage.userType = UserType.Agris;
            LoginPage.userLogin = null;
        }

        // UserObject.GetUserType (ID_Type_Tiers lists of the settings) and PageObject.HasIntranetPermission, by type and by profile.
        [Fact]
        public void UserTypeAndIntranetPermission()
        {
            ResetSettings();
            // IDs 1 to 4 are expected to give the four user types, and an ID in none of the
            // settings' lists, such as 9, falls back to Agris.
            Assert.Equal(new[] { UserType.Agris, UserType.Collaborateur, UserType.ATC, UserType.Administratifs, UserType.Agris },
                new[] { "1", "2", "3", "4", "9" }.Select(id => new UserObject { ID_Type_Tiers = id }.GetUserType()));
            // P builds a page with the given permissions and authorized profiles, TC,ADM by
            // default, and asks whether the type and profile may see it.
            bool P(string perms, UserType type, string profile = "", string authorized = "TC,ADM") =>
                new PageObject { IntranetPermissions = perms, AuthorizedProfil = authorized }.HasIntranetPermission(type, profile);
            // Empty permissions admit every user type.
            Assert.All(Enum.GetValues<UserType>(), t => Assert.True(P("", t)));
            Assert.Equal(new[] { false, true, false, false }, new[] { UserType.Agris, UserType.Collaborateur, UserType.ATC, UserType.Administratifs }.Select(t => P("Collaborateur", t)));
            // "Collaborateur" admits only Collaborateur, while "ATC,Administratif" admits both ATC
            // and Administratifs.
            Assert.Equal(new[] { false, false, true, true }, new[] { UserType.Agris, UserType.Collaborateur, UserType.ATC, UserType.Administratifs }.Select(t => P("ATC,Administratif", t)));
            // With the profile redirect on, TC@groupe passes against TC,ADM even for an Agris user
            // on a Collaborateur page, COMPTA@groupe fails even with no type restriction, an empty
            // authorized list refuses TC, and an empty profile still admits ATC for ATC
            // permissions.
            ConfigurationManager.AppSettings["RedirectHomePageByProfile"] = "true";
            try
            {
                Assert.True(P("Collaborateur", UserType.Agris, "TC@groupe"));
                Assert.False(P("", UserType.Agris, "COMPTA@groupe"));
                Assert.False(P("", UserType.ATC, "TC", ""));
                Assert.True(P("ATC", UserType.ATC));
            }
            finally { ResetSettings(); }
        }

        // LoginPage.FilteringNomPrenom (null, duplicates by name) and GetUrlAccueilWithUserType (by type, profile suffix).
        [Fact]
        public void LoginAccountFilterAndHomeUrl()
        {
            ResetSettings();
            // A null list gives an empty result rather than an exception.
            Assert.Empty(LoginPage.FilteringNomPrenom(null));
            var users = new[] { ("1", "DUPONT Jean"), ("2", "GAEC DUPONT"), ("3", "DUPONT Jean") }.Select(u => new UserObject { ID = u.Item1, Nom_Prenom = u.Item2 }).ToList();
            // The duplicate name is dropped and the first account kept, so IDs 1 and 3, both
            // DUPONT Jean, leave 1 and 2.
            Assert.Equal(new[] { "1", "2" }, LoginPage.FilteringNomPrenom(users).Select(u => u.ID));
            try
            {
                foreach (var (type, key) in new[] { (UserType.Agris, "Url"), (UserType.Collaborateur, "UrlAccueilCollab"), (UserType.ATC, "UrlAccueilTC"), (UserType.Administratifs, "UrlAccueilAdmin") })
                {
                    LoginPage.userType = type;
                    Assert.Equal(Cfg[key], LoginPage.GetUrlAccueilWithUserType());
                }
                // The loop leaves the user type at Administratifs, so with the profile redirect
                // on, tc@groupe gives the admin home followed by "-tc" in lowercase, and an empty
                // profile gives the plain admin home.
                ConfigurationManager.AppSettings["RedirectHomePageByProfile"] = "true";
                LoginPage.userLogin = new UserObject { Profil_Extranet = "tc@groupe" };
                Assert.Equal(Cfg["UrlAccueilAdmin"] + "-tc", LoginPage.GetUrlAccueilWithUserType());
                LoginPage.userLogin.Profil_Extranet = "";
                Assert.Equal(Cfg["UrlAccueilAdmin"], LoginPage.GetUrlAccueilWithUserType());
            }
            finally { ResetSettings(); }
        }

        // RedirectHomePageByProfile on: a staff user with a profile gets the profile's home and exactly its pages; no profile keeps the user type's.
        [Fact]
        public void HomeAndMenuByProfile()
        {
            // On starts a phone and only then turns the profile redirect on; the finally's
            // ResetSettings turns it off again for other tests.
            Phone On() { var phone = Start(); ConfigurationManager.AppSettings["RedirectHomePageByProfile"] = "true"; return phone; }
            try
            {
                var p = Login("ATC01", p: On());
                // ATC01's profile is VIGNE, so the TC home gets "-VIGNE" and the "?" shows a query
                // follows.
                See(p.Screen(), "page web : " + Cfg["UrlAccueilTC"] + "-VIGNE?", "| Connecté : ROUSSEL Marc");
                var s = Tap(p, "☰ menu");
                var menu = Api("/api/pages?RootKey=extranet").AsArray().Where(n => (bool)n["ShowInNavigation"] && (bool)n["ShowInApplication"]).ToList();
                // At least one menu page must lack VIGNE, so the loop below also proves that a
                // page is hidden.
                Assert.Contains(menu, n => !((string)n["AuthorizedProfil"]).Contains("VIGNE"));
                foreach (var page in menu)
                    Assert.True(((string)page["AuthorizedProfil"]).Split(',').Contains("VIGNE") == Regex.IsMatch(s, @"\] " + ((string)page["Title"]).ToUpper() + @"(\n|  \[)"), (string)page["Title"]);
                See(Expand(p, "ESPACE TECHNICO-COMMERCIAL"), "TOURNÉES");
                // COL01 has no profile, so the collaborator home is kept and the menu still shows
                // the common pages.
                p = Login("COL01", p: On());
                See(p.Screen(), "page web : " + Cfg["UrlAccueilCollab"] + "?", "Connecté : PETIT Claire");
                See(Tap(p, "☰ menu"), "COTATIONS", "MÉTÉO AGRICOLE", "MES DOCUMENTS");
            }
            finally { ResetSettings(); }
        }

        // MainPage.SetupTabbedUrls by user type; OpenOtherPage's tab matching (URL without query, home URL) through links.
        [Fact]
        public void TabbedUrlsAndTabMatching()
        {
            ResetSettings();
            // Tabs joins each tab as Title,Icon,Url with ";", the same text as the TabbedUrls
            // setting, so the Agris tabs can be compared with it directly.
            string Tabs(UserType t) { MainPage.SetupTabbedUrls(t); return string.Join(";", App.TabbedUrls.Select(u => u.Title + "," + u.IconImageSource + "," + u.Url)); }
            Assert.Equal(Cfg["TabbedUrls"], Tabs(UserType.Agris));
            // Collaborateur and Administratifs get no tabs, and a COL01 screen shows no tab line.
            Assert.Equal("", Tabs(UserType.Collaborateur));
            Assert.Equal("", Tabs(UserType.Administratifs));
            NotSee(See(Login("COL01").Screen(), "WebViewPage « ACCUEIL COLLABORATEUR »"), "onglets");
            var p = Login("ATC01");
            See(Tap(p, "☰ menu"), "ESPACE TECHNICO-COMMERCIAL");
            p.Do("back");
            Tap(p, "lien « Mes documents »");
            // A link with a query still selects the COTATIONS tab, because the query is left out
            // when matching.
            See(p.Do($"link {Site}/extranet/cotations?tri=date"), "[5] *COTATIONS*", "titre : Cotations");
            Tap(p, "outil « Accueil »");
            Tap(p, "lien « Mes documents »");
            // A link to the TC home URL is expected to select the home tab.
            See(p.Do("link " + Cfg["UrlAccueilTC"]), "[4] *ACCUEIL TC*");
        }

        // Back button: a pushed page returns to the root (history not kept), another tab to the home tab, home leaves the app.
        [Fact]
        public void BackButtonRules()
        {
            var p = Login("AGRI01");
            Tap(p, "lien « Mes documents »");
            See(Tap(p, "lien « Factures »"), "WebViewPage « FACTURES »");
            // FACTURES was pushed two pages deep, yet back goes straight to the ACCUEIL root, not
            // to Mes documents.
            See(p.Do("back"), "WebViewPage « ACCUEIL »", "*ACCUEIL*");
            Tap(p, "COTATIONS");
            See(p.Do("back"), "*ACCUEIL*");
            // Back on the home tab closes the app.
            See(p.Do("back"), "l'application n'est pas ouverte");
        }

        // WebViewPage routing of a followed link: a download by its extension (with a query) goes to the browser.
        [Fact]
        public void WebViewLinkRouting()
        {
            var p = Login("AGRI01");
            // The .docx extension is recognised despite the ?v=2 query, and the web view stays on
            // ACCUEIL.
            See(p.Do($"link {Site}/docs/bordereau.docx?v=2"), $"Navigateur ouvert : {Site}/docs/bordereau.docx?v=2", "WebViewPage « ACCUEIL »");
        }

        // ScanQrCodePage: already scanned keeps the quantity, unknown article, Annuler, delete a row, Terminer's query (ID,qty with V for the point).
        [Fact]
        public void QuickOrderQuery()
        {
            var p = Login("AGRI01");
            p.Do("grant CAMERA");
            Tap(p, "lien « Commande rapide par codes-barres »");
            p.Do("scan 3760123450010");
            Tap(p, "« + »");
            Tap(p, "Scan_IconValider");
            // Scanning an article already in the list keeps its quantity, 5 after one +, and the
            // next + raises it to 7.5.
            See(p.Do("scan 3760123450010"), "ARTICLE DÉJÀ SCANNÉ", "nombre : 5 ");
            Tap(p, "« + »");
            Tap(p, "Scan_IconValider");
            // An unknown code shows "???" and is cancelled, so it never reaches the query.
            See(p.Do("scan 4006381333931"), "ARTICLE INTROUVABLE", "???");
            Tap(p, "Scan_IconAnnuler");
            // This article is cancelled too, so it is absent from the query below.
            p.Do("scan 3760123450027");
            Tap(p, "Scan_IconAnnuler");
            p.Do("scan 3760123450041");
            Tap(p, "Scan_IconValider");
            p.Do("scan 3760123450034");
            Tap(p, "Scan_IconValider");
            var s = p.Screen();
            // Num is given the screen text from the Ficelle agricole row onward, so the
            // Scan_IconSupr it finds is searched after that row's text.
            p.Do("tap " + Num(s.Substring(s.IndexOf("Ficelle agricole")), "Scan_IconSupr"));
            // The query keeps scan order with ";" between articles: 7.5 becomes 7V5 and 5 stays 5,
            // and the deleted and cancelled articles are missing.
            See(Tap(p, "Terminer"), "searchQuery=3760123450010,7V5;3760123450034,5&searchId=3",
                "| Désherbant Glyphéo 360 - bidon 2,5 L 3760123450010 7.5", "| Fongicide Elatus Era - bidon 5 L 3760123450034 5");
        }

        // WidgetMeteo.GetIdImageMeteo (snow > rain > clouds, storm variants, counts) and GetWindCompassWithDeg (16 sectors, French letters).
        [Fact]
        public void WeatherIconAndWindCompass()
        {
            // Codes are joined by ";": the empty code and unmatched codes are expected to give the
            // sunny icon, snow is expected to win over rain and rain over clouds, storm with snow,
            // rain or clouds picks its own icon, and the count after the underscore picks the
            // variant listed for each value.
            var icons = new Dictionary<string, int>
            {
                ["TempsClair"] = Drawable.icone_utilisateur_ensoleille_20_10_2016, [""] = Drawable.icone_utilisateur_ensoleille_20_10_2016,
                ["Soleil_1"] = Drawable.icone_utilisateur_ensoleille_20_10_2016, ["Pluie_1"] = Drawable.icone_utilisateur_pluie_un_20_10_2016,
                ["Pluie_2"] = Drawable.icone_utilisateur_pluie_trois_20_10_2016, ["Pluie_5"] = Drawable.icone_utilisateur_pluie_deux_20_10_2016,
                ["Nuages_x"] = Drawable.icone_utilisateur_nuage_un_20_10_2016, ["Nuages_3;Pluie_2"] = Drawable.icone_utilisateur_pluie_trois_20_10_2016,
                ["Pluie_1;Neige_1"] = Drawable.icone_utilisateur_neige_un_20_10_2016, ["Neige_4"] = Drawable.icone_utilisateur_neige_deux_20_10_2016,
                ["Neige_2;Orage_1"] = Drawable.neige_orage, ["Orage_1;Pluie_3"] = Drawable.pluie_orage, ["Nuages_2;Orage_2"] = Drawable.nuages_orage,
            };
            // The code is passed as the message so a failure names the code that broke.
            foreach (var (code, drawable) in icons) Assert.True(drawable == WidgetMeteo.GetIdImageMeteo(code), code);
            // The 16 sectors are 22.5° wide and centred on the directions: 11.2 is still N, 11.25
            // already NNE, 337.5 is NNO exactly, and 350 and 360 wrap to N; west is O, as in
            // French.
            Assert.Equal(new[] { "N", "N", "NNE", "E", "SO", "O", "NNO", "N", "N" },
                new[] { 0, 11.2, 11.25, 90, 225, 270, 337.5, 350, 360 }.Select(WidgetMeteo.GetWindCompassWithDeg));
        }

        // FileManager's "null" rule: the developer mode switched off writes "null" and stays off at the next start.
        [Fact]
        public void FileManagerNullRule()
        {
            var dir = NewDir();
            var p = Start(dir);
            DevModeOn(p);
            // Five taps on the logo switch the developer mode off again.
            for (int i = 0; i < 5; i++) Tap(p, "LogoLogin");
            See(p.Screen(), "Le mode développeur est désormais désactivé.");
            // Switching off writes the text "null" instead of deleting the file, and the next
            // start must read that as off.
            Assert.Equal("null", FileOf(p, "CheatMode"));
            NotSee(Start(dir).Screen(), "Connexion rapide");
        }

        // Login error paths: empty field, wrong password, inactive account, newer version in the store, web login failure.
        [Fact]
        public void LoginErrors()
        {
            var p = Start();
            Type(p, "Identifiant", "AGRI01");
            // Only the login is filled, so the missing-field alert is expected before any server
            // call.
            See(Tap(p, "CONNEXION"), "Champ(s) Manquant(s)");
            Tap(p, "Ok");
            Type(p, "Mot de passe", "faux");
            // Only the password is typed here; the login from the step before is kept.
            See(Tap(p, "CONNEXION"), "-- alerte : Erreur --", "Identifiant ou mot de passe incorrect");
            Tap(p, "Ok");
            Type(p, "Identifiant", "AGRI03");
            Type(p, "Mot de passe", "agri03");
            // AGRI03 is expected to be refused as an inactive account.
            See(Tap(p, "CONNEXION"), "Accès interdit");
            Tap(p, "Ok");
            // A store version newer than 1.4.0 triggers the update alert; the finally sets 1.4.0
            // back so that other logins are not asked to update.
            StoreVersion("9.0.0");
            try
            {
                Type(p, "Identifiant", "AGRI01");
                Type(p, "Mot de passe", "agri01");
                See(Tap(p, "CONNEXION"), "-- alerte : Nouvelle version --");
                See(Tap(p, "Oui"), "Play Store ouvert : market://details?id=com.companyname.ZendaRix", "LoginPage");
            }
            finally { StoreVersion("1.4.0"); }
            // None of the failed logins above may leave a saved session.
            Assert.Null(FileOf(p, "StayConnectedAppli"));
            var dir = NewDir();
            Login("AGRI01", dir: dir);
            // The saved password is replaced by a wrong one, so the automatic login at the next
            // start must fail, return to LoginPage and set StayConnectedAppli to "null".
            File.WriteAllText(Path.Combine(dir, "StayConnectedAppliSimple"), "{\"CodeExtranet\":\"AGRI01\",\"Pwd\":\"ancien\"}");
            See(Start(dir).Screen(), "LoginPage", "-- alerte : Erreur de session --", "Identifiant ou mot de passe incorrect");
            Assert.Equal("null", File.ReadAllText(Path.Combine(dir, "StayConnectedAppli")));
        }

        // SendNotificationTC_Page checks: missing fields, no customer selected, the two recipient boxes act as a pair, a failed send (to some, to all) is not shown as sent.
        [Fact]
        public void SendNotificationChecks()
        {
            var p = Login("ATC01");
            Tap(p, "NOTIFICATIONS");
            // SUIVANT with an empty title and content gives the missing-field alert.
            See(Tap(p, "SUIVANT"), "Champ(s) Manquant(s)");
            Tap(p, "Ok");
            // Tapping the box that is already checked keeps it checked and the other unchecked, so
            // the two boxes act as one choice.
            See(Tap(p, "[x] Sélection d'utilisateur(s)"), "[x] Sélection d'utilisateur(s)", "[ ] Tous les utilisateurs");
            Type(p, "Titre", "Essai");
            Type(p, "Contenu", "Essai");
            See(Tap(p, "SUIVANT"), "0 agriculteur sélectionné");
            // ENVOYER with no customer selected gives its own alert.
            See(Tap(p, "ENVOYER"), "-- alerte : Aucune sélection --");
            Tap(p, "Ok");
            Tap(p, "DUPONT Jean C1001");
            p.Do("network off");
            See(Tap(p, "ENVOYER"), "-- alerte : Erreur SendNotificationV2 --");
            // After a failed send to one customer the confirmation must not appear; the same is
            // checked for a send to all users.
            NotSee(Tap(p, "Ok"), "Notification envoyée");
            Tap(p, "fleche_left");
            Tap(p, "Tous les utilisateurs");
            See(Tap(p, "ENVOYER"), "-- alerte : Erreur SendNotificationV2 --");
            NotSee(Tap(p, "Ok"), "Notification envoyée");
        }
    }
}
