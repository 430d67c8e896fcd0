/*
 * Runs the login screen: it gathers an identifier and password, checks that the installed version
 * is current, calls the login service, and on success stores the session and replaces the
 * application's main page with the web view login. The constructor sets up the screen from
 * configuration (customer list, quick-connection list, optional links) and fills in the fields
 * from the saved simple stay-connected file. OnConnectButtonClicked runs the login in order:
 * version check, GetUserLogin, FilteringNomPrenom, CheckEntityForTiers, then the act-as list for
 * ATC or administrative users, and finally TraitementLogin on the main thread. The static fields
 * userLogin, userType, usersMultiLogin, usersEnTantQue, isUserContact and CustomerName hold
 * session state that other pages share. SETUP_USER_LOGIN_FILE restores these fields from files,
 * and ResetFileStayConnectedAppli clears both the files and the fields.
 */
using ZendaRix.Object.File;
using Newtonsoft.Json;
using PCLAppConfig;
using Syncfusion.SfBusyIndicator.XForms;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.ComboBox;
using System.Linq;
using Xamarin.Essentials;
using ZendaRix.Pages;
using System.Net.Http;
using ZendaRix.Object;
using ZendaRix.Object.Notification;
using ZendaRix.Object.CrossLatestVersionMivarel;

namespace ZendaRix
{
    public partial class LoginPage : ContentPage
    {
        #region ATTRIBUTE
        /// <summary>
        /// The page subscribes to allTag before anyone logs in. After a login it keeps allTag next
        /// to the user's ID tag, and it adds devTag only when cheat mode is on.
        /// </summary>
        private const string allTag = "all";
        private const string devTag = "dev";

        /// <summary>
        /// Stays Agris until a login or SETUP_USER_LOGIN_FILE sets it from userLogin.GetUserType().
        /// GetUrlAccueilWithUserType and GetNameAccueilWithUserType both switch on this value.
        /// </summary>
        public static UserType userType = UserType.Agris;
        public static bool isUserContact = false;
        /// <summary>
        /// Cleared on every authenticated login and refilled only for ATC and Administratifs users,
        /// so other user types end up with an empty list.
        /// </summary>
        public static List<UserObject> usersEnTantQue = new List<UserObject>();

        public static UserObject userLogin = null;
        /// <summary>
        /// Holds the deduplicated login result only when it has more than one entry and is null
        /// otherwise. WriteFileStayConnectedAppli checks this to decide whether to write the
        /// multi-user file.
        /// </summary>
        public static List<UserObject> usersMultiLogin = null;

        private LoginJson loginJson;
        private UserAtcJson userAtcJson;

        /** LA CLE METTRE DANS APPSETTINGS CET UNE LISTE DE CLE CODE-EXTRANET:ID:MOT-DE-PASSE SEPAREE PAR UN ; */
        private readonly string[] FastConnectionList = ConfigurationManager.AppSettings["FastConnectionList"].Split(';');
        /// <summary>
        /// Mirrors comboBox's data source in the same order, so ComboBox_SelectionChanged can map
        /// SelectedIndex back to a customer name.
        /// </summary>
        private List<string> list = new List<string>();
        /// <summary>
        /// Counts taps on the logo toward toggling cheat mode. ActionCliqueImage is the only code
        /// that changes it.
        /// </summary>
        private int countCliqueImage;
        /// <summary>
        /// Set to the configured default at construction and overwritten when a customer is chosen
        /// in comboBox. SETUP_USER_LOGIN_FILE replaces it with the value stored in the Entreprise
        /// file.
        /// </summary>
        public static string CustomerName;
        #endregion ATTRIBUTE

        #region CONSTRUCTOR
        public LoginPage()
        {
            // Subscribing here means notifications sent to every user arrive even before a login.
            // TraitementLogin later subscribes again with the user-specific tags.
            DependencyService.Get<INotificationHub>().SubscribeTags(new List<string> { allTag });

            loginJson = new LoginJson();
            userAtcJson = new UserAtcJson();

            InitializeComponent();

            lblVersionNumber.Text = " V " + DependencyService.Get<ILatestVersionMivarel>().InstalledVersionNumber;

            buttonConnect.BackgroundColor = ColorAppli.Color1;
            layoutLogin.IsVisible = true;
            busyIndicator.IsBusy = false;
            sfEditIdentifiant.FocusedColor = ColorAppli.Color1;
            sfEditMotDePasse.FocusedColor = ColorAppli.Color1;
            layoutLogin.BackgroundColor = ColorAppli.BackgroundColorLogin;

            busyIndicator.TextColor = WebViewConfig.AnimationColor;
            busyIndicator.AnimationType = WebViewConfig.AnimationTypes;
            busyIndicator.Duration = (float)WebViewConfig.AnimationDuration;

            // The switch starts on, so by default TraitementLogin writes the full user file and
            // saves the password in the simple file.
            switchConnexion.IsToggled = true;

            // Both quick-connection controls start hidden, and their visibility is set again
            // further down from App.CheatModeActivated.
            comboBoxLabelConnexionRapide.IsVisible = false;
            comboBoxConnexionRapide.IsVisible = false;

            // In dev mode each FastConnectionList entry adds its first colon-separated field to
            // the quick-connection combo. This keeps combo index i matched to entry i, which
            // ComboBox_SelectionChanged_ConnexionRapide depends on. For example, an entry "A:B:C"
            // is shown as "A".
            if(ConfigurationManager.AppSettings["DevMode"] == "true")
            {
                var codeExtranets = new List<string>();
                foreach (string userCredentials in FastConnectionList)
                {
                    // userCredentials is built this way: CODE-EXTRANET:ID:MOT-DE-PASSE
					codeExtranets.Add(userCredentials.Split(':')[0]);
                }

                comboBoxConnexionRapide.DataSource = codeExtranets;
            }

            if (ConfigurationManager.AppSettings["MultiDataBase"] == "true")
            {
                list.Clear();
                // The customer names come from ConfigurationDynamic as a semicolon-separated list,
                // and SelectedIndex 0 preselects the first one.
                var CustomerNameList = ConfigurationDynamic.AppSettings["CustomerNameList"].Split(';');
                foreach (var customer in CustomerNameList)
                {
                    list.Add(customer);
                }
                comboBox.DataSource = list;
                comboBox.SelectedIndex = 0;
            }
            else
            {
                comboBox.IsVisible = false;
                comboBoxLabel.IsVisible = false;
            }

            // Runs after the combo setup, so each new page starts from the configured customer
            // name rather than the one saved in the Entreprise file.
            CustomerName = ConfigurationManager.AppSettings["CustomerName"];

            labelMotDePasse.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    MainPage.OpenPageWithoutNav(new WebViewMotDePassePage("MOT DE PASSE OUBLIÉ?", ConfigurationManager.AppSettings["UrlMotDePasse"]));
                })
            });

            // Logo taps are always forwarded, but ActionCliqueImage counts them only in dev mode.
            imageLogoLogin.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    ActionCliqueImage();
                })
            });

            lblPresentation.TextColor = ColorAppli.Color1;
            // The presentation link, the contact link and the public site link below each become
            // visible and tappable only when their URL setting is non-empty.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["UrlPresentationApplication"]))
            {
                lblPresentation.IsVisible = true;
                lblPresentation.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() => 
                    {
                        MainPage.OpenPageWithoutNav(new WebViewMotDePassePage("PRESENTATION", ConfigurationManager.AppSettings["UrlPresentationApplication"]));
                    })
                });
            }
            else
            {
                lblPresentation.IsVisible = false;
            }

            lblContact.TextColor = ColorAppli.Color1;
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["UrlFormulaireDeContact"]))
            {
                lblContact.IsVisible = true;
                lblContact.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        MainPage.OpenPageWithoutNav(new WebViewMotDePassePage("CONTACT", ConfigurationManager.AppSettings["UrlFormulaireDeContact"]));
                    })
                });
            }
            else
            {
                lblContact.IsVisible = false;
            }

            lblSitePublic.Text = ConfigurationManager.AppSettings["AppName"];

            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["UrlSitePublic"]))
            {
                slSitePublic.IsVisible = true;
                slSitePublic.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        Device.OpenUri(new Uri(ConfigurationManager.AppSettings["UrlSitePublic"]));
                    })
                });
            }
            else
            {
                slSitePublic.IsVisible = false;
            }

            // App.CheatModeActivated may already be true before this page is built, so the
            // quick-connection controls follow it here.
            comboBoxLabelConnexionRapide.IsVisible = App.CheatModeActivated;
            comboBoxConnexionRapide.IsVisible = App.CheatModeActivated;

            // Fills in the fields from the last login's simple file. Pwd was saved as null when
            // the switch was off, so in that case only the identifier is restored.
            string test = FileManager.ReadStringWithFileName(FileList.StayConnectedAppliSimple);
            if(!string.IsNullOrEmpty(test))
            {
                var oldUserObject = JsonConvert.DeserializeObject<StayConnectedSimple>(test);
                
                editIdentifiant.Text = oldUserObject.CodeExtranet;
                editMotDePasse.Text = oldUserObject.Pwd;
            }
        }
        #endregion CONSTRUCTOR

        #region OVERRIDE
        protected override void OnAppearing()
        {
            // Shows at most one pending message each time the page appears, checked in this order,
            // and clears the flag it used so the message does not repeat. For example,
            // timeLogoutSec 90061 is shown as 1j 1h 1m 1s.
            if (App.isDisplayLogout)
            {
                TimeSpan t = TimeSpan.FromSeconds(App.timeLogoutSec);
                DisplayAlert("Session expirée", $"Votre dernière visite remonte à :\n{t.Days}j {t.Hours}h {t.Minutes}m {t.Seconds}s", "Ok");
                App.isDisplayLogout = false;
            }
            else if(App.isDisplayLoginError)
            {
                DisplayAlert("Erreur de session", $"Identifiant ou mot de passe incorrect", "Ok");
                App.isDisplayLoginError = false;
            }
            else if (!string.IsNullOrEmpty(App.urlRedirectMotDePasse))
            {
                // The redirect URL is cleared after opening, so the forgotten-password page opens
                // once per redirect.
                MainPage.OpenPageWithoutNav(new WebViewMotDePassePage("MOT DE PASSE OUBLIÉ?", App.urlRedirectMotDePasse));
                App.urlRedirectMotDePasse = null;
            }
        }
        #endregion OVERRIDE

        #region SELECTION_CONNEXION_RAPIDE
        /// <summary>
        /// Copies the second colon-separated field into the identifier and the third into the
        /// password, taken from the entry at the selected index. An entry with fewer than three
        /// fields makes the Split indexing throw IndexOutOfRangeException.
        /// </summary>
        private void ComboBox_SelectionChanged_ConnexionRapide(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            editIdentifiant.Text = FastConnectionList[comboBoxConnexionRapide.SelectedIndex].Split(':')[1];
            editMotDePasse.Text = FastConnectionList[comboBoxConnexionRapide.SelectedIndex].Split(':')[2];
        }
        #endregion SELECTION_CONNEXION_RAPIDE

        #region COMBO_BOX
        /// <summary>
        /// Saves the chosen customer to the Entreprise file, where GetEntrepriseSelect reads it
        /// when the session is restored.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            CustomerName = list[comboBox.SelectedIndex];
            FileManager.WriteStringWithFileName(FileList.Entreprise, CustomerName);
        }
        #endregion COMBOBOX

        #region OnConnectButtonClicked
        private async void OnConnectButtonClicked(object sender, EventArgs e)
        {
            buttonConnect.BackgroundColor = ColorAppli.Color1;

            // Only null is rejected here. An empty string passes on to the login service.
            if (editIdentifiant.Text == null || editMotDePasse.Text == null)
            {
                buttonConnect.BackgroundColor = ColorAppli.Color1;
                await DisplayAlert("Erreur de saisie", "Champ(s) Manquant(s)", "Ok");
            }
            else
            {
                try
                {
                    busyIndicator.IsBusy = true;
                    // Any exception from the version check is swallowed, so the login goes ahead
                    // when the version cannot be determined. An outdated version always stops the
                    // login, whether or not the user agrees to open the store.
                    try
                    {
                        // Vérification version d'application

                        if (!await DependencyService.Get<ILatestVersionMivarel>().IsUsingLatestVersion())
                        {
                            if (await DisplayAlert("Nouvelle version", "Une nouvelle version de l'application est disponible. " +
                                "Voulez-vous mettre à jour maintenant?", "Oui", "Non"))
                            {
                                await DependencyService.Get<ILatestVersionMivarel>().OpenAppInStore();
                            }
                            busyIndicator.IsBusy = false;
                            // This path sets the button colour from the Color1 hex setting rather
                            // than from ColorAppli.Color1.
                            buttonConnect.BackgroundColor = Color.FromHex(ConfigurationManager.AppSettings["Color1"]);
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    // Only trailing spaces are trimmed from the two fields. Leading spaces are
                    // sent as typed.
                    var ret = await loginJson.GetUserLogin(editIdentifiant.Text.TrimEnd(' '), editMotDePasse.Text.TrimEnd(' '));

                    // FilteringNomPrenom turns a null service result into an empty list, so a
                    // login with no match reaches the userLogin = null branch below.
                    ret = FilteringNomPrenom(ret);

                    if (ret != null)
                    {
                        if (ret.Count > 0)
                        {
                            if (ret.Count > 1)
                            {
                                usersMultiLogin = ret;
                            }
                            else
                            {
                                usersMultiLogin = null;
                            }
                            // The first remaining entry becomes the active user. When there are
                            // several, the whole list is also kept in usersMultiLogin.
                            userLogin = ret[0];
                        }
                        else
                        {
                            userLogin = null;
                        }
                    }
                    else
                    {
                        userLogin = null;
                    }
                }
                catch (Exception)
                {
                    // Any exception from the login call or the filtering leads here: the page
                    // shows one generic message and leaves userLogin as it was.
                    busyIndicator.IsBusy = false;
                    buttonConnect.BackgroundColor = Color.FromHex(ConfigurationManager.AppSettings["Color1"]);
                    await DisplayAlert("Erreur", "Votre connexion ne permet pas l'accès à ce service.", "Ok");
                    return;
                }
                
                busyIndicator.IsBusy = false;

                if (userLogin != null)
                {
                    var verifAuthent = true;
                    // Only the exact string "false" denies access. Any other value, null included,
                    // lets the login go ahead.
                    if(await loginJson.CheckEntityForTiers(userLogin.ID) == "false")
                    {
                        verifAuthent = false;
                    }

                    if (verifAuthent)
                    {
                        // The loading layout builds its greeting from userLogin and isUserContact,
                        // so userLogin must already be set at this point.
                        Content = GetLoginLoadingLayout();

                        userType = userLogin.GetUserType();
                        usersEnTantQue.Clear();
                        if (userType == UserType.ATC || userType == UserType.Administratifs)
                        {
                            // The act-as list is fetched with ID_ATC_PRINCIPAL and replaces the
                            // list that was just cleared.
                            usersEnTantQue = await userAtcJson.GetList(userLogin.ID_ATC_PRINCIPAL, userType);
                        }

                        // TraitementLogin writes files and replaces Application.Current.MainPage,
                        // so it is queued on the UI thread after the awaited calls.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            TraitementLogin();
                        });
                    }
                    else
                    {
                        await DisplayAlert("Erreur", "Accès interdit", "Ok");
                    }
                }
                else
                {
                    await DisplayAlert("Erreur", "Identifiant ou mot de passe incorrect", "Ok");
                }
            }

            buttonConnect.BackgroundColor = ColorAppli.Color1;
        }
        #endregion

        #region METHODE

        /// <summary>
        /// Picks the base home URL from userType. When profile redirection is on and the user has a
        /// profile, it appends "-" followed by the profile text before the first '@'. For example,
        /// a Collaborateur user with profile "gestion@x" gets UrlAccueilCollab + "-gestion".
        /// </summary>
        public static string GetUrlAccueilWithUserType()
        {
            var valueAppendAfterUrl = string.Empty;
            
            if (ConfigurationDynamic.RedirectHomePageByProfile() && userLogin != null
                && !string.IsNullOrEmpty(userLogin.GetProfileExtranet()))
            {
                valueAppendAfterUrl = "-" + userLogin.GetProfileExtranet().Split('@')[0];
            }

            switch (userType)
            {
                case UserType.Agris:
                    return ConfigurationDynamic.AppSettings["Url"] + valueAppendAfterUrl;
                case UserType.Collaborateur:
                    return ConfigurationDynamic.AppSettings["UrlAccueilCollab"] + valueAppendAfterUrl;
                case UserType.ATC:
                    return ConfigurationDynamic.AppSettings["UrlAccueilTC"] + valueAppendAfterUrl;
                case UserType.Administratifs:
                    return ConfigurationDynamic.AppSettings["UrlAccueilAdmin"] + valueAppendAfterUrl;
				default:
					return ConfigurationDynamic.AppSettings["Url"] + valueAppendAfterUrl;
			}
        }
        /// <summary>
        /// Returns "ACCUEIL" for every user type when profile redirection is on or when Url and
        /// UrlAccueilTC are the same setting value. Otherwise it returns a title for each type.
        /// </summary>
        public static string GetNameAccueilWithUserType()
        {
            if (ConfigurationDynamic.RedirectHomePageByProfile())
            {
                return "ACCUEIL";
            }

            if (ConfigurationDynamic.AppSettings["Url"] == ConfigurationDynamic.AppSettings["UrlAccueilTC"])
            {
                return "ACCUEIL";
            }

            switch (userType)
            {
                case UserType.Agris:
                    return "ACCUEIL";
                case UserType.Collaborateur:
                    return "ACCUEIL COLLABORATEUR";
                case UserType.ATC:
                    return "ACCUEIL TC";
                case UserType.Administratifs:
                    return "ACCUEIL ADMIN";
                default:
                    return "ACCUEIL";
            }
        }

        /// <summary>
        /// Keeps the first user for each distinct Nom_Prenom and preserves the original order. For
        /// example, users named X, Y, X become the first X and Y. Users with a null Nom_Prenom also
        /// collapse into one, and a null input gives an empty list instead of null.
        /// </summary>
        public static List<UserObject> FilteringNomPrenom(List<UserObject> userObjects)
        {
            if (userObjects == null)
            {
                return new List<UserObject>();
            }
            var users = new List<UserObject>();

			var strings = new List<string>();
            foreach (var user in userObjects)
            {
                if (!strings.Contains(user.Nom_Prenom))
                {
                    users.Add(user);
					strings.Add(user.Nom_Prenom);
                }
            }
            return users;
        }

        /// <summary>
        /// All files are written before the main page is replaced, so a later SETUP_USER_LOGIN_FILE
        /// can restore this session.
        /// </summary>
        private void TraitementLogin()
        {
            if (switchConnexion.IsToggled)
            {
                // The full user object, and the multi-user list if there is one, are saved only
                // when the stay-connected switch is on.
                WriteFileStayConnectedAppli(userLogin);
            }

            if (isUserContact)
            {
                FileManager.WriteStringWithFileName(FileList.UserContact, "true");
            }
            else
            {
                FileManager.WriteStringWithFileName(FileList.UserContact, "null");
            }

            // The simple file is written on every login, so the constructor can always restore the
            // identifier, but the password is included only when the switch is on.
            FileManager.WriteStringWithFileName(FileList.StayConnectedAppliSimple, JsonConvert.SerializeObject(new StayConnectedSimple
            {
                CodeExtranet = editIdentifiant.Text.TrimEnd(' '),
                Pwd = switchConnexion.IsToggled ? editMotDePasse.Text.TrimEnd(' ') : null
            }));

            WebViewPage.isFirstLoading = true;

            Application.Current.MainPage = new WebViewLogin(editIdentifiant.Text.TrimEnd(' '), editMotDePasse.Text.TrimEnd(' '), true);

            MasterPage.RefreshSelectedItemInMaster("ACCUEIL");

            // Converts the current local time to milliseconds counted from DateTime.MinValue and
            // stores it as text in the DateLogout file.
            var timeSpan = new TimeSpan(DateTime.Now.Ticks);
            var milliSecondsNow = timeSpan.TotalMilliseconds;

            FileManager.WriteStringWithFileName(FileList.DateLogout, milliSecondsNow.ToString());

            // Subscribes again with the user's ID so notifications can target this user, and adds
            // devTag in cheat mode.
            if(App.CheatModeActivated)
            {
                DependencyService.Get<INotificationHub>().SubscribeTags(new List<string> { allTag, userLogin.ID, devTag });
            }
            else
            {
                DependencyService.Get<INotificationHub>().SubscribeTags(new List<string> { allTag, userLogin.ID });
            }
        }

        /// <summary>
        /// In dev mode the first four taps raise the count from 0 to 4. The fifth tap toggles cheat
        /// mode and resets the count to 0. Outside dev mode taps are ignored.
        /// </summary>
        private void ActionCliqueImage()
        {
            if (ConfigurationManager.AppSettings["DevMode"] == "true")
            {
                if (countCliqueImage < 4)
                {
                    countCliqueImage++;
                }
                else
                {
                    if (App.CheatModeActivated)
                    {
                        CheatMode(false);
                    }
                    else
                    {
                        CheatMode(true);

                    }
                    countCliqueImage = 0;
                }
            }
        }

        /// <summary>
        /// Shows or hides the quick-connection controls, sets the global flag, and saves "true" or
        /// "null" to the CheatMode file. The alert is not awaited, so the method returns while the
        /// alert is still shown.
        /// </summary>
        private void CheatMode(bool isActivated)
        {
            comboBoxLabelConnexionRapide.IsVisible = isActivated;
            comboBoxConnexionRapide.IsVisible = isActivated;

            App.CheatModeActivated = isActivated;

            FileManager.WriteStringWithFileName(FileList.CheatMode, isActivated ? "true" : "null");

            DisplayAlert("Mode développeur", "Le mode développeur est désormais " + (isActivated ? "activé" : "désactivé") + ".", "Ok");
        }

        /// <summary>
        /// The greeting uses Contact for contact users and Civilite plus Nom_Prenom for others. It
        /// falls back to a plain "Bienvenue" when userLogin is null, since the method is static and
        /// may run without a logged-in user.
        /// </summary>
        public static Layout GetLoginLoadingLayout()
        {
            var contentView = new ContentView
            {
                BackgroundColor = ColorAppli.BackgroundColorLogin
            };

            var stackLayout = new StackLayout { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

            stackLayout.Children.Add(new Image { Source = "BienvenueIntro", Margin = new Thickness(0, 20, 0, 20), WidthRequest = 1000 });
            stackLayout.Children.Add(new Label
            {
                Text = userLogin != null ? "Bienvenue " + (isUserContact ? userLogin.Contact : userLogin.Civilite + " " + userLogin.Nom_Prenom) : "Bienvenue",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("292C2F"),
                FontSize = 24,
                FontAttributes = FontAttributes.Bold
            });
            stackLayout.Children.Add(new Label
            {
                Text = ConfigurationManager.AppSettings["MessageDeBienvenue"],
                TextColor = Color.FromHex("707070"),
                FontSize = 12,
                Margin = new Thickness(30, 15, 30, 8)
            });
            // The spinner uses the same animation type, colour and duration as the page's busy
            // indicator, so the switch to the loading view looks consistent.
            stackLayout.Children.Add(new SfBusyIndicator{
                AnimationType = WebViewConfig.AnimationTypes,
                ViewBoxWidth = 120,
                ViewBoxHeight = 120,
                TextColor = WebViewConfig.AnimationColor,
                Duration = (float)WebViewConfig.AnimationDuration
            });

            contentView.Content = stackLayout;

            return contentView;
        }

        /// <summary>
        /// When usersMultiLogin is null the multi-user file is not touched, so an earlier list
        /// stays on disk until ResetFileStayConnectedAppli writes "null" over it.
        /// </summary>
        private void WriteFileStayConnectedAppli(UserObject userObject)
        {
            FileManager.WriteStringWithFileName(FileList.StayConnectedAppli, JsonConvert.SerializeObject(userObject));
            if (usersMultiLogin != null)
            {
                FileManager.WriteStringWithFileName(FileList.StayConnectedAppliMultiUsers, JsonConvert.SerializeObject(usersMultiLogin));
            }
            userLogin = userObject;
        }

        /// <summary>
        /// Writes the text "null" instead of deleting the files. JsonConvert reads "null" back as
        /// null, so the restore methods then return no user. It also clears the credentials held by
        /// WebViewLogin.
        /// </summary>
        public static void ResetFileStayConnectedAppli()
        {
            FileManager.WriteStringWithFileName(FileList.StayConnectedAppli, "null");
            FileManager.WriteStringWithFileName(FileList.StayConnectedAppliMultiUsers, "null");
            FileManager.WriteStringWithFileName(FileList.UserContact, "null");
            FileManager.WriteStringWithFileName(FileList.CacheConnexionEnTantQue, "null");
            userLogin = null;
            usersMultiLogin = null;
            isUserContact = false;
            WebViewLogin.scsCodeExtranet = null;
            WebViewLogin.scsPwd = null;
        }

        /// <summary>
        /// When no user is stored, userType keeps whatever value it already had. usersMultiLogin
        /// and CustomerName are still refreshed from their files.
        /// </summary>
        public static void SETUP_USER_LOGIN_FILE()
        {
            userLogin = GetUserLoginWithFile();
            if (userLogin != null)
            {
                userType = userLogin.GetUserType();
            }
            usersMultiLogin = GetUsersMultiLoginWithFile();
            CustomerName = GetEntrepriseSelect();
        }

        /// <summary>
        /// Returns null when the file is missing or holds JSON that cannot be parsed, so a damaged
        /// file acts as no saved session.
        /// </summary>
        private static UserObject GetUserLoginWithFile()
        {
            var strUserObject = FileManager.ReadStringWithFileName(FileList.StayConnectedAppli);
            if (strUserObject != null)
            {
                try
                {
                    return JsonConvert.DeserializeObject<UserObject>(strUserObject);
                }
                catch (JsonException)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same null fallbacks as GetUserLoginWithFile, applied to the multi-user list.
        /// </summary>
        private static List<UserObject> GetUsersMultiLoginWithFile()
        {
            var strUserObject = FileManager.ReadStringWithFileName(FileList.StayConnectedAppliMultiUsers);
            if (strUserObject != null)
            {
                try
                {
                    return JsonConvert.DeserializeObject<List<UserObject>>(strUserObject);
                }
                catch (JsonException)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the customer saved by the combo when the Entreprise file exists, and the configured
        /// CustomerName otherwise.
        /// </summary>
        public static string GetEntrepriseSelect()
        {
            var _entrepriseSelect = FileManager.ReadStringWithFileName(FileList.Entreprise);
            if (_entrepriseSelect != null)
            {
                return _entrepriseSelect;
            }
            else
            {
                return ConfigurationManager.AppSettings["CustomerName"];
            }
        }
        #endregion METHODE

        #region EVENT_HANDLER
        /// <summary>
        /// Pressing the completion key on the identifier field moves focus to the password field.
        /// </summary>
        private void editIdentifiant_Completed(object sender, EventArgs e)
        {
            editMotDePasse.Focus();
        }
        #endregion EVENT_HANDLER
    }
}
