/*
 * Builds the app's flyout menu in code and sets it as the page Content. When a user is logged in,
 * the menu has a user header (with an account switcher and shortcut icons for some users), an
 * optional basket strip, a navigation tree, a version footer and a logout row; otherwise it shows
 * a short logged-out prompt. The constructor resolves the user type and calls RefreshMaster, which
 * picks one of the two builders. For staff, the impersonation list is then fetched asynchronously
 * and pushed into the static comboBox after the menu is already on screen. Each connected rebuild
 * clears and refills TreeViewUrl.listTreeViewUrls, which pairs each tree node with the page it
 * opens. RefreshSelectedItemInMaster highlights a node by its text.
 */
using ZendaRix.Object;
using ZendaRix.Pages;
using Newtonsoft.Json;
using PCLAppConfig;
using Syncfusion.TreeView.Engine;
using System;
using System.Collections.Generic;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using ZendaRix.Object.File;
using ZendaRix.Object.CrossLatestVersionMivarel;
using Syncfusion.XForms.TreeView;
using Xamarin.Forms.Xaml;

namespace ZendaRix
{
    public partial class MasterPage : ContentPage
    {
        /// <summary>
        /// Used only by the constructor to fetch the staff impersonation list.
        /// </summary>
        private UserAtcJson userAtcJson;
        /// <summary>
        /// Static so other classes can reach the same navigation data; GetNavUserConnected reads
        /// the site pages and the home page permissions from it.
        /// </summary>
        public static NavSitefinityJson navSitefinityJson;
        private List<PageObject> listPages;
        /// <summary>
        /// Replaced on every connected rebuild and stays null until the first one, which
        /// RefreshSelectedItemInMaster checks before using it.
        /// </summary>
        public static SfTreeView treeView; //TreeView du menu
        /// <summary>
        /// Created only when the header has an account switcher (staff or multi-login users); the
        /// constructor's async fill writes to it after RefreshMaster has created it.
        /// </summary>
        public static SfComboBox comboBox; //ComboBox des utilisateurs connectés en tant que du menu
        /// <summary>
        /// Set by the basket and informations actions in this class. The default "Accueil" still
        /// matches the "ACCUEIL" tree node because FindNode ignores case.
        /// </summary>
        public static string activePageName = "Accueil";
        /// <summary>
        /// Last account picked in the staff switcher, written after the page for it has been
        /// opened.
        /// </summary>
        public static UserObject userEnTantQueSelected = null;
        /// <summary>
        /// One-shot switch: when true, the next SelectionChanged event of the staff switcher is
        /// ignored and the flag is reset to false, so that selection change opens no page.
        /// </summary>
        public static bool cancelEnTantQue = false;
        /// <summary>
        /// Set only when MainPage.firstRefreshMaster was set; it is used once to give the iOS tree
        /// a fixed height, then cleared.
        /// </summary>
        private bool firstStartTreeView_iOS;

        public MasterPage()
        {
            this.userAtcJson = new UserAtcJson();
            navSitefinityJson = new NavSitefinityJson();

            this.InitializeComponent();

            if (LoginPage.userLogin != null) /** Connecté **/
            {
                // RefreshMaster and GetNavUserConnected branch on userType, so it must be set
                // before the menu is built.
                LoginPage.userType = LoginPage.userLogin.GetUserType();
                // The static list is emptied before the build, so the switcher created by
                // RefreshMaster starts with no entries; the async call below refills it.
                LoginPage.usersEnTantQue.Clear();
                // MainPage's flag is read and cleared in one step, so only the first master built
                // after it was set gets the iOS height fix.
                if (MainPage.firstRefreshMaster) {
                    this.firstStartTreeView_iOS = true;
                    MainPage.firstRefreshMaster = false;
                }
                    
                this.RefreshMaster();
                if(LoginPage.userType == UserType.ATC || LoginPage.userType == UserType.Administratifs)
                {
                    // By this point the menu already shows an empty switcher; this fetch replaces
                    // the switcher's data source once the list arrives, and the update runs on the
                    // main thread.
                    Device.BeginInvokeOnMainThread(async () => //En asynchrone pour ne pas ralentir le chargement dans le Masterpage
                    {
                        // Overwrites the static list. The staff switcher handler indexes into this
                        // list, so its order must match the data source built next.
                        LoginPage.usersEnTantQue = await this.userAtcJson.GetList(LoginPage.userLogin.ID_ATC_PRINCIPAL, LoginPage.userType);
                        var dataSource = new List<string>();
                        dataSource.Clear();
                        foreach (UserObject userEnTantQue in LoginPage.usersEnTantQue)
                        {
                            // Display text is "Nom_Prenom (Code)"; an empty Code gives "Nom_Prenom
                            // ()".
                            dataSource.Add(userEnTantQue.Nom_Prenom + " (" + (!string.IsNullOrEmpty(userEnTantQue.Code) ? userEnTantQue.Code : string.Empty) + ")");
                        }
                        // A new list is assigned rather than the old one being changed, so the
                        // combo picks up the whole new set.
                        comboBox.DataSource = dataSource;
                    });
                }
            }
            else
            {
                this.RefreshMaster();
            }
        }

        /// <summary>
        /// Rebuilds the whole menu from scratch: each connected build creates a new treeView, and
        /// for switcher users a new comboBox, and attaches fresh handlers to them.
        /// </summary>
        public void RefreshMaster()
        {
            if (LoginPage.userLogin != null) {
                this.Content = this.GetNavUserConnected(LoginPage.userLogin);
            } else {
                this.Content = this.GetNavUserDisconnected();
            }
        }

        /// <summary>
        /// Children are added in this order: header, optional basket strip, tree, version footer,
        /// logout row.
        /// </summary>
        private StackLayout GetNavUserConnected(UserObject userObject)
        {
            var navUserConnectedLayout = new StackLayout();
            navUserConnectedLayout.BackgroundColor = ColorAppli.BackgroundColorNav;
            navUserConnectedLayout.Spacing = 0;

            var topLayout = new ContentView();
            topLayout.BackgroundColor = ColorAppli.Color1;

            // Controls both the staff home shortcut icon and the "ACCUEIL" tree node. It becomes
            // false only when the profile redirect is on, the user has an extranet profile, the
            // home page is found, and that page's IntranetPermissions lack the profile. If the
            // page is not found, the value stays true.
            var showHompageTC_ButtonBool = true;

            //Modification de l'accueil par profil
            if (LoginPage.userType == UserType.ATC || LoginPage.userType == UserType.Administratifs)
            {
                if (ConfigurationDynamic.RedirectHomePageByProfile())
                {
                    if (!string.IsNullOrEmpty(userObject.GetProfileExtranet()))
                    {
                        var urlHome = ConfigurationDynamic.AppSettings["Url"];
                        var pageTC_Home = navSitefinityJson.GetPageObjectUrlName(urlHome);
                        if (pageTC_Home != null) {
                            showHompageTC_ButtonBool = pageTC_Home.IntranetPermissions.Contains(userObject.GetProfileExtranet());
                        }
                    }
                }
            }

            // Staff get an impersonation switcher, and users with several stored logins get an
            // account picker; the staff branch wins if both apply. All other users get only their
            // user block.
            if (LoginPage.userType == UserType.ATC || LoginPage.userType == UserType.Administratifs || LoginPage.usersMultiLogin != null)
            {
                //Layout "Connecté en tant que"
                var userConnectedLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical
                };
                var userConnectedLabel = new Label()
                {
                    Text = LoginPage.usersMultiLogin != null ? "Comptes" : "Connexion en tant que",
                    FontSize = 10,
                    TextColor = Color.White,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                // Editable with Contains filtering so staff can type part of a name; the
                // multi-login branch turns these options off again.
                comboBox = new SfComboBox()
                {
                    IsEditableMode = true,
                    BackgroundColor = Color.White,
                    WidthRequest = 180,
                    HeightRequest = 35,
                    TextSize = 14,
                    ShowBorder = false,
                    SuggestionMode = SuggestionMode.Contains,
                    AllowFiltering = true
                };

                userConnectedLayout.Children.Add(userConnectedLabel);
                userConnectedLayout.Children.Add(comboBox);

                var dataSource = new List<string>();
                dataSource.Clear();

                if (LoginPage.userType == UserType.ATC || LoginPage.userType == UserType.Administratifs)
                {
                    foreach (UserObject userEnTantQue in LoginPage.usersEnTantQue)
                    {
                        dataSource.Add(userEnTantQue.Nom_Prenom + " (" + (!string.IsNullOrEmpty(userEnTantQue.Code) ? userEnTantQue.Code : string.Empty) + ")");
                    }
                    // On the first build this list is usually empty, because the constructor
                    // cleared it; the async fetch fills the combo later.
                    comboBox.DataSource = dataSource;

                    // SelectedIndex maps directly to a position in LoginPage.usersEnTantQue.
                    comboBox.SelectionChanged += (c, e) =>
                    {
                        if (MasterPage.cancelEnTantQue) {
                            MasterPage.cancelEnTantQue = false;
                            return;
                        }
                        
                        // Clearing the text or selection gives -1, which is ignored.
                        if (comboBox.SelectedIndex > -1) /** Si il y a un changement **/
                        {
                            (this.Parent as FlyoutPage).IsPresented = false;
                            // The chosen user's ID and App.CurrentDevice are appended to the
                            // configured Url as the DalvorioListIDTiers and MobileApp query
                            // parameters.
                            var urlToken = ConfigurationDynamic.AppSettings["Url"] + "?DalvorioListIDTiers=" + LoginPage.usersEnTantQue[comboBox.SelectedIndex].ID + "&MobileApp=" + App.CurrentDevice;
                            WebViewPage.activeUrl = urlToken;
                            // When the configured Url equals the staff home URL, the navigation
                            // stack is recreated. Otherwise the page is opened as an "ACCUEIL"
                            // page, and the last WebViewPage argument is true instead of false.
                            if (ConfigurationDynamic.AppSettings["Url"] == ConfigurationDynamic.AppSettings["UrlAccueilTC"]) {
                                MainPage.CreateNavigationPage(new WebViewPage(true, urlToken, true, true, null, null, false), false);
                            } else {
                                MainPage.OpenOtherPage(new WebViewPage(true, urlToken, true, true, null, null, true), "ACCUEIL");
                            }
                            // The WebViewPage is constructed before this assignment, so its
                            // constructor still sees the previous selection.
                            MasterPage.userEnTantQueSelected = LoginPage.usersEnTantQue[comboBox.SelectedIndex];
                        }
                    };
                } else if (LoginPage.usersMultiLogin != null) {
                    // Entries read "Civilite Nom_Prenom" and keep the order of usersMultiLogin,
                    // which the handler indexes by SelectedIndex.
                    foreach (UserObject userEnTantQue in LoginPage.usersMultiLogin) {
                        dataSource.Add(userEnTantQue.Civilite + " " + userEnTantQue.Nom_Prenom);
                    }
                    comboBox.DataSource = dataSource;
                    // Turns the combo into a fixed picker: no typing, no filtering, no clear
                    // button.
                    comboBox.ShowClearButton = false;
                    comboBox.IsEditableMode = false;
                    comboBox.AllowFiltering = false;
                    // Preselects the logged-in account by name, or falls back to index 0 when no
                    // name matches.
                    comboBox.SelectedIndex = GetSelectedIndexUsersMultiLogin();

                    // These locals are captured by the handler below, and each rebuild gets its
                    // own copy. The first event with an index of 0 or more is swallowed and clears
                    // noSelectionChanged.
                    bool noSelectionChanged = true;
                    int saveIndex_iOS_LOCAL = -2;

                    comboBox.SelectionChanged += (c, e) =>
                    {
                        if (comboBox.SelectedIndex > -1) /** Si il y a un changement **/
                        {
                            if (noSelectionChanged || saveIndex_iOS_LOCAL == comboBox.SelectedIndex) {
                                noSelectionChanged = false;
                                return;
                            }

                            (this.Parent as FlyoutPage).IsPresented = false;

                            // Switches the active login to the chosen account and saves it as JSON
                            // in the StayConnectedAppli file, so the stored session follows the
                            // choice.
                            LoginPage.userLogin = LoginPage.usersMultiLogin[comboBox.SelectedIndex];
                            FileManager.WriteStringWithFileName(FileList.StayConnectedAppli, JsonConvert.SerializeObject(LoginPage.userLogin));
                            // Rebuilds the user block for the new account and puts it in place of
                            // child 0 of userLayout (topLayout.Content), which is layoutUser1
                            // added further down.
                            var layoutUser2 = LayoutCustom.GetLayoutUser(LoginPage.userLogin, this);
                            ((StackLayout)topLayout.Content).Children[0] = layoutUser2;

                            // The flag is set before the page is built. The page loads
                            // "?MultiTiersIndex=" plus the chosen index; for example, index 2
                            // gives "?MultiTiersIndex=2".
                            WebViewPage.isFirstLoadingAlreadyLogin = true;
                            MainPage.CreateNavigationPage(new WebViewPage(false, "?MultiTiersIndex=" + comboBox.SelectedIndex, false, true, null, null, false), true);
                        }
                    };
                }

                // Stays null for non-staff users; later, null decides that the switcher block gets
                // the bottom margin instead.
                StackLayout iconLayout = null;
                if (LoginPage.userType == UserType.ATC || LoginPage.userType == UserType.Administratifs) {
                    /** Icones de redirection **/
                    iconLayout = new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center
                    };
                    // For staff, an empty PathPanier means no basket strip is drawn below, so the
                    // icon row gets its own 4-unit bottom margin.
                    if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["PathPanier"])) {
                        iconLayout.Margin = new Thickness(0, 0, 0, 4);
                    }

                    var homeBtn = new ImageButton()
                    {
                        Source = "IconHomeShortcut",
                        WidthRequest = 25,
                        HeightRequest = 25,
                        Margin = new Thickness(0, 0, 12, 0),
                        Padding = 1,
                        BackgroundColor = Color.Transparent
                    };
                    homeBtn.Clicked += (c, e) =>
                    {
                        // Main page index 0 is the home page.
                        MainPage.OpenMainPage(0); //Page d'accueil
                        (this.Parent as FlyoutPage).IsPresented = false;
                    };
                    iconLayout.Children.Add(homeBtn);

                    // Enabled by a separate setting for each user type; only the exact string
                    // "true" turns it on.
                    if ((LoginPage.userType == UserType.ATC && ConfigurationManager.AppSettings["AllowNotifsTC"] == "true")
                        || (LoginPage.userType == UserType.Administratifs && ConfigurationManager.AppSettings["AllowNotifsAdministratifs"] == "true")) {
                        var notificationBtn = new ImageButton() {
                            Source = "IconNotification",
                            WidthRequest = 25,
                            HeightRequest = 25,
                            Margin = new Thickness(0, 0, 12, 0),
                            Padding = 1,
                            BackgroundColor = Color.Transparent
                        };
                        notificationBtn.Clicked += (c, e) =>
                        {
                            (this.Parent as FlyoutPage).IsPresented = false;

                            // i counts the TabbedUrls entries that come before the first
                            // "appli:notifs" entry.
                            int i = 0;
                            bool hasNotifUrl = false;
                            foreach (var tabbedUrl in App.TabbedUrls) //Recherche du bouton de notifications
                            {
                                if (tabbedUrl.Url == "appli:notifs")
                                {
                                    hasNotifUrl = true;
                                    break;
                                }
                                else {
                                    i++;
                                }
                            }

                            // The main page index is one past the TabbedUrls position; for
                            // example, if notifications are third in the list (i = 2), main page 3
                            // opens. Without such an entry, the notification sending page opens
                            // instead.
                            if (hasNotifUrl) {
                                MainPage.OpenMainPage(i + 1); //Page de notifications
                            } else {
                                MainPage.OpenOtherPage(new Pages.SendNotificationTC_Page(null, null), "Envoi de notifications");
                            }
                        };
                        iconLayout.Children.Add(notificationBtn);                  
                    }

                    // Shown only when the configured Url differs from the staff home URL and the
                    // profile check above allowed the home page.
                    if (ConfigurationDynamic.AppSettings["Url"] != ConfigurationDynamic.AppSettings["UrlAccueilTC"] & showHompageTC_ButtonBool) {
                        var homeTC_Btn = new ImageButton() {
                            Source = "IconHomeBle",
                            WidthRequest = 25,
                            HeightRequest = 25,
                            Margin = new Thickness(0, 0, 12, 0),
                            Padding = 1,
                            BackgroundColor = Color.Transparent
                        };
                        homeTC_Btn.Clicked += (c, e) =>
                        {
                            MainPage.OpenOtherPage(new WebViewPage(true, ConfigurationDynamic.AppSettings["Url"], false, true, null, null, true), "ACCUEIL");
                            (this.Parent as FlyoutPage).IsPresented = false;
                        };
                        iconLayout.Children.Add(homeTC_Btn);
                    }
                }

                var userLayout = new StackLayout(){
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // Becomes Children[0] of userLayout, the slot the multi-login handler replaces
                // when the account changes.
                var layoutUser1 = LayoutCustom.GetLayoutUser(userObject, this);

                userLayout.Children.Add(layoutUser1);
                userLayout.Children.Add(userConnectedLayout);
                // The icon row exists only for staff; otherwise the switcher block takes the
                // 4-unit bottom margin itself.
                if (iconLayout != null)
                {
                    userLayout.Children.Add(iconLayout);
                } else {
                    userConnectedLayout.Margin = new Thickness(0, 0, 0, 4);
                }

                topLayout.Content = userLayout;
            }
            else {
                // Users with no switcher get only their user block in the header.
                topLayout.Content = LayoutCustom.GetLayoutUser(userObject, this);
            }

            // A new tree is built on every call. Its item template is taken from treeView2, taps
            // go to a CommandViewModel bound to this page, and child nodes are loaded lazily by a
            // LoadOnDemandModel for this user.
            treeView = new SfTreeView()
            {
                ExpanderWidth = 30,
                Margin = 0,
                IsAnimationEnabled = true,
                ExpandActionTarget = ExpandActionTarget.Node,
                ItemTemplate = treeView2.ItemTemplate,
                TapCommand = new CommandViewModel(this).TappedCommand,
                LoadOnDemandCommand = new LoadOnDemandModel(userObject).TreeViewOnDemandCommand,
                SelectionBackgroundColor = ColorAppli.BackgroundColorNav,
                SelectionForegroundColor = ColorAppli.Color1
            };

            // On iOS, only the first tree built after the flag was set gets a fixed height of
            // 1000; later rebuilds keep the default height.
            if(Device.RuntimePlatform == Device.iOS && firstStartTreeView_iOS) {
                treeView.HeightRequest = 1000;
                firstStartTreeView_iOS = false;
            }

            /** Ajout de la navigation **/
            TreeViewUrl.listTreeViewUrls.Clear();
            //Accueil
            if (showHompageTC_ButtonBool)
            {
                // listTreeViewUrls was cleared just above. Each node added from here on is paired
                // with the PageObject it opens, and the home node carries only the configured Url.
                TreeViewNode nodeHome = new TreeViewNode { Content = "ACCUEIL" };
                treeView.Nodes.Add(nodeHome);
                TreeViewUrl.listTreeViewUrls.Add(new TreeViewUrl(nodeHome, new PageObject
                {
                    PageUrl = ConfigurationDynamic.AppSettings["Url"]
                }));
            }
            //Autres pages du site web
            this.listPages = navSitefinityJson.GetAllPagesWithRootKeyIfDisplay(ConfigurationManager.AppSettings["PageRootKey"], true, true); //Pages pour la navigation
            // An empty result raises an error alert. The alert is not awaited, so the menu is
            // still built with the home node and any developer entries.
            if(this.listPages.Count <= 0)
                this.DisplayAlert("Erreur", "Une erreur est survenue lors du chargement de la navigation.", "Ok");
            foreach (PageObject page in this.listPages)
            {
                // A page appears only if the user's type and extranet profile have permission and
                // both display flags are set.
                if (page.HasIntranetPermission(userObject.GetUserType(), userObject.GetProfileExtranet()) && page.ShowInNavigation && page.ShowInApplication) {
                    var node = new TreeViewNode { Content = page.Title.ToUpper() };
                    // Setting HasChildNodes shows an expander without adding any children; the
                    // children are fetched by the load-on-demand command when the node is
                    // expanded.
                    if(page.HasVisibleAndPublishedChildren)
                        node.HasChildNodes = true; //Si il y a des pages enfants dans le web dynamic
                    treeView.Nodes.Add(node);
                    TreeViewUrl.listTreeViewUrls.Add(new TreeViewUrl(node, page));
                }
            }
            // These developer nodes are not added to listTreeViewUrls, so they have no PageObject
            // pairing.
            if(App.CheatModeActivated)
            {
                var nodeDev = new TreeViewNode { Content = "DEVELOPPEMENT" };
                nodeDev.ChildNodes.Add(new TreeViewNode { Content = "DEV MENU" });
                nodeDev.ChildNodes.Add(new TreeViewNode { Content = "PDF" });
                nodeDev.ChildNodes.Add(new TreeViewNode { Content = "NOTIFICATIONS DALVORIO" });
                treeView.Nodes.Add(nodeDev);
            }
            // The header goes first; the basket strip and the tree are appended after it.
            navUserConnectedLayout.Children.Add(topLayout);

            //Ajout bouton panier
            var enablePanier = false;
            // The basket needs PathPanier to be set. Staff always get it when it is set; customers
            // get it only if PanierDalvorioActif is "true".
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["PathPanier"])) {
                if (LoginPage.userType == UserType.ATC || LoginPage.userType == UserType.Administratifs) {
                    enablePanier = true;
                } else {
                    enablePanier = ConfigurationManager.AppSettings["PanierDalvorioActif"] == "true";
                }
            }

            if (enablePanier) {
                var panierLayout = new StackLayout();
                panierLayout.BackgroundColor = ColorAppli.Color1;
                panierLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                panierLayout.Padding = new Thickness(0, 0, 4, 4);
                var innerPanierLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    Spacing = 0,
                    Margin = new Thickness(0, 0, 5, 3)
                };
                // A tap anywhere on the icon-and-label row opens the basket page; activePageName
                // is set before the page opens.
                innerPanierLayout.GestureRecognizers.Add(new TapGestureRecognizer() {
                    Command = new Command(() =>
                    {
                        activePageName = "MON PANIER";
                        MainPage.OpenOtherPage(new WebViewPage(true, ConfigurationManager.AppSettings["PathPanier"], false, true, null, null, true), "MON PANIER");
                        (this.Parent as FlyoutPage).IsPresented = false;
                    })
                });
                var panierImage = new Image
                {
                    Source = "IconPanier",
                    WidthRequest = 25,
                    HeightRequest = 25
                };
                var panierLabelsLayout = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 1,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(2, 0, 0, 2)
                };
                var panierLabel = new Label()
                {
                    Text = "MON PANIER",
                    TextColor = Color.White,
                    FontSize = 9,
                    FontAttributes = FontAttributes.Bold,
                    VerticalTextAlignment = TextAlignment.Center
                };
                var panierLine = new BoxView
                {
                    HeightRequest = 2,
                    Color = Color.White
                };
                innerPanierLayout.Children.Add(panierImage);
                panierLabelsLayout.Children.Add(panierLabel);
                panierLabelsLayout.Children.Add(panierLine);
                innerPanierLayout.Children.Add(panierLabelsLayout);
                panierLayout.Children.Add(innerPanierLayout);
                navUserConnectedLayout.Children.Add(panierLayout);
            }

            navUserConnectedLayout.Children.Add(treeView);

            //Version
            var bottomLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            // The installed version number comes from the platform service registered for
            // ILatestVersionMivarel.
            bottomLayout.Children.Add(new Label()
            {
                Text = " V " + DependencyService.Get<ILatestVersionMivarel>().InstalledVersionNumber,
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End
            });

            // When MultiDataBase is "true", the selected company name is pushed to the right end
            // of the footer.
            if (PCLAppConfig.ConfigurationManager.AppSettings["MultiDataBase"] == "true") {
                bottomLayout.Children.Add(new Label()
                {
                    Text = LoginPage.GetEntrepriseSelect() + " ",
                    TextColor = Color.Black,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                });
            }

            navUserConnectedLayout.Children.Add(bottomLayout);

            //Bouton de deconnexion
            navUserConnectedLayout.Children.Add(LayoutCustom.GetLayoutLogout(this));

            return navUserConnectedLayout;
        }

        /// <summary>
        /// Linear scan comparing Nom_Prenom with the logged-in user. The first match wins, so two
        /// accounts with the same name both map to the first one. Returns 0 when nothing matches or
        /// the list is empty.
        /// </summary>
        public int GetSelectedIndexUsersMultiLogin() {
            int i = 0;
            foreach (UserObject item in LoginPage.usersMultiLogin) {
                if (LoginPage.userLogin.Nom_Prenom == item.Nom_Prenom)
                    return i;
                i++;
            }
            return 0;
        }

        public static void RefreshSelectedItemInMaster(string itemRefresh)
        {
            // Le menu n'existe pas encore tant que MainPage n'est pas construite
            if (treeView == null)
                return;

            // Selects the matching node; if no node matches, SelectedItem becomes null and the
            // previous highlight is cleared.
            treeView.SelectedItem = FindNode(treeView.Nodes, itemRefresh);
        }

        /// <summary>
        /// Depth-first search that checks each node before its children and keeps top-level order.
        /// The comparison ignores case, so "Accueil" finds "ACCUEIL". Only children already in the
        /// tree are searched, so nodes still waiting to be loaded on demand cannot be found.
        /// </summary>
        private static TreeViewNode FindNode(IEnumerable<TreeViewNode> nodes, string text)
        {
            foreach (TreeViewNode node in nodes)
            {
                if (string.Equals(node.Content.ToString(), text, StringComparison.OrdinalIgnoreCase))
                    return node;

                var child = FindNode(node.ChildNodes, text);
                if (child != null)
                    return child;
            }
            return null;
        }

        public void Logout()
        {
            // Reads LoginPage.userLogin.ID, so it must run before the session file is reset; both
            // the user's ID tag and the "dev" tag are unsubscribed.
            DependencyService.Get<ZendaRix.Object.Notification.INotificationHub>().UnsubscribeTags(new List<string> { LoginPage.userLogin.ID, "dev" });
            LoginPage.ResetFileStayConnectedAppli();

            // Rebuilds the menu right after the stay-connected file is reset.
            this.RefreshMaster();
            // The flag is set before the logout page is built. That page loads UrlWebLogin
            // followed by the cookie-deletion suffix, outside the navigation stack.
            WebViewPage.isLogout = true;
            MainPage.OpenPageWithoutNav(new WebViewPage(true, ConfigurationManager.AppSettings["UrlWebLogin"] + Cookies.GetUrlDeleteCookie(), false, true, null, null, false));
            (this.Parent as FlyoutPage).IsPresented = false;
        }

        public void OpenInformations()
        {
            // Recorded before the page opens, like the basket action, so the menu knows which
            // entry is active.
            activePageName = "Mes informations";
            MainPage.OpenOtherPage(new WebViewPage(true, ConfigurationManager.AppSettings["UrlInformations"], false, true, null, null, true), "Mes informations");
            (this.Parent as FlyoutPage).IsPresented = false;
        }

        //Layouts intermédiaires
        private StackLayout GetNavUserDisconnected()
        {
            // The logged-out menu holds only a red message and a button that opens LoginPage
            // outside the navigation stack, then closes the flyout.
            var navUserDisconnectedLayout = new StackLayout();

            var label = new Label()
            {
                Text = "Vous n'êtes pas connecté",
                FontSize = 20,
                TextColor = Color.Red,
            };
            var LoginBtn = new Button()
            {
                Text = "Connexion",
            };

            LoginBtn.Clicked += (c, e) =>
            {
                MainPage.OpenPageWithoutNav(new LoginPage());
                (this.Parent as FlyoutPage).IsPresented = false;
            };

            navUserDisconnectedLayout.Children.Add(label);
            navUserDisconnectedLayout.Children.Add(LoginBtn);

            return navUserDisconnectedLayout;
        }
    }
}
