/*
 * Hosts a web view whose start URL is built from a path, and steers each navigation the web view
 * reports: it lets the view load it, hands it to the system, or opens a new page for it. The
 * constructor composes the URL, may sync the MasterPage user combo box from a query value, and
 * builds a stack of loading overlays. WebOnNavigating and WebOnEndNavigating share the public
 * static flags with other pages; navigations are not rerouted while a flag is raised, and the end
 * handler clears the flags once a load completes. A one-shot timer shows a timeout panel if
 * loading is still running.
 */
using ZendaRix.Object;
using ZendaRix.Pages;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRix
{
    public partial class WebViewPage : ContentPage
    {
        /// <summary>
        /// Static, so they apply to whichever page instance handles the next navigation; other
        /// pages raise them, and WebOnEndNavigating lowers them after a completed load.
        /// </summary>
        public static bool isLogout = false;
        public static bool isFirstLoading = false;
        public static bool isFirstLoadingNoChange = false;
        public static bool isFirstLoadingAlreadyLogin = false;

        /// <summary>
        /// The path exactly as passed to the constructor, before the base URL or any query marker
        /// is added.
        /// </summary>
        public string path;
        /// <summary>
        /// While true, navigations go to the final else branch of WebOnNavigating, which clears it
        /// on the first URL without MultiTiersIndex.
        /// </summary>
        private bool navigatingCancel;
        /// <summary>
        /// While true, this page does not overwrite activeUrl and does not reroute navigations; it
        /// is cleared after the first completed load.
        /// </summary>
        private bool isAtcChange;
        /// <summary>
        /// When true and App.TabbedUrls is not empty, the tabbed shortcut menu is placed under the
        /// web view.
        /// </summary>
        private bool isTabbedShortcut;
        /// <summary>
        /// When true, external or document URLs send the user back to the main page instead of
        /// being opened by the system.
        /// </summary>
        private bool cancelOpenUriAfterBack_iOS;
        private Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator busyIndicator;
        Xamarin.Forms.BoxView boxView;
        private Layout layoutLoadTimeOut;
        private Layout layoutFirstLoading;
        /// <summary>
        /// Maps a URL (without query) to a page name that decides whether a navigation stays in
        /// this page.
        /// </summary>
        private NavSitefinityJson navSitefinityJson;

        private Label labelLoadPage;
        /// <summary>
        /// Start timestamp for the load-time label; it is only set when the URL display layout is
        /// built.
        /// </summary>
        private double millisLoadPage = 0;
        /// <summary>
        /// Last URL loaded by a page not created with isAtcChange; reload actions and the iOS
        /// download reset reopen it.
        /// </summary>
        public static string activeUrl;
        /// <summary>
        /// Static and replaced by every GetWebViewContent call, so UpdatePullToRefreshState acts on
        /// the most recently built page's refresh view.
        /// </summary>
        public static RefreshView refreshView;

        //Get time in Milliseconds
        private static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Milliseconds since the Unix epoch in UTC, used to time a page load in URL display mode.
        /// </summary>
        public static long CurrentTimeMillis()
        {
            return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
        }

        /// <summary>
        /// allPath true means path is already a full URL; false appends it to the user type's home
        /// URL. title and iconImageSource are applied only when not empty.
        /// </summary>
        public WebViewPage(bool allPath, string path, bool isAtcChange, bool navigatingCancel,string title = null, string iconImageSource = null, bool isTabbedShortcut = true)
        {
            NavigationPage.SetHasBackButton(this, false);
            this.path = path;
            this.navigatingCancel = navigatingCancel;
            this.isAtcChange = isAtcChange;
            this.isTabbedShortcut = isTabbedShortcut;

            // InitializeComponent creates the XAML-declared controls, including webView, which the
            // lines below use.
            InitializeComponent();
            if (!string.IsNullOrEmpty(title))
            {
                Title = title;
            }

            if(!string.IsNullOrEmpty(iconImageSource))
            {
                IconImageSource = iconImageSource;
            }

            navSitefinityJson = new NavSitefinityJson();

            string source;
            if (allPath == false)
            {
                source = LoginPage.GetUrlAccueilWithUserType() + path;
            }
            else
            {
                source = path;
            }
            string connector;
            if(source.Contains("?") == true)
            {
                connector = "&";
            }
            else
            {
                connector = "?";
            }
            if(source.Contains(PCLAppConfig.ConfigurationManager.AppSettings["UrlDomainFarmleap"]))
            {
                if(source.Contains("layout=") == false)
                {
                    source = source + connector + "layout=embedded";
                }
            }
            else
            {
                if (source.Contains("MobileApp=") == false)
                {
                    source = source + connector + "MobileApp=" + App.CurrentDevice;
                }
            }
            

            // For ATC and Administratifs users, a URL carrying AgrisListIDTiers selects the
            // matching user in the MasterPage combo box; nothing changes when the ID is unknown or
            // already selected.
            if (LoginPage.userType == UserType.ATC || LoginPage.userType == UserType.Administratifs)
            {
                // new Uri throws a UriFormatException if source is not an absolute URI.
                Uri uri = new Uri(source);
                var q = System.Web.HttpUtility.ParseQueryString(uri.Query);
                if (q.AllKeys.Contains("AgrisListIDTiers"))
                {
                    string idTiers = q.Get("AgrisListIDTiers");
                    UserObject userE = LoginPage.usersEnTantQue.FirstOrDefault(u => u.ID == idTiers);
                    if (userE != null)
                    {
                        int index = LoginPage.usersEnTantQue.IndexOf(userE);
                        if (MasterPage.comboBox.SelectedIndex != index)
                        {
                            // cancelEnTantQue is raised before SelectedIndex is assigned, then the
                            // selected user is stored.
                            MasterPage.cancelEnTantQue = true;
                            MasterPage.comboBox.SelectedIndex = index;
                            MasterPage.userEnTantQueSelected = userE;
                        }
                    }
                }
            }

            webView.Source = source;

            // Pages created with isAtcChange leave activeUrl pointing at the previous page's URL.
            if (isAtcChange == false)
            {
                activeUrl = source;
            }
            // In cheat mode with URL display on, a header showing the URL and load time is placed
            // above the normal content.
            if (App.CheatModeActivated == true && MainPage.DisplayUrlActivated == true)
            {
                Content = GetWebViewContentWithUrl(source);
            }
            else
            {
                Content = GetWebViewContent();
            }
        }

        /// <summary>
        /// Branches are tested in order: QR code trigger, then an unmarked home URL for ATC or
        /// Administratifs users, then general handling only while no suppression flag is raised;
        /// otherwise the suppression branch runs.
        /// </summary>
        private void WebOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("/openQrCode"))
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // On Android without camera permission the QR code link is cancelled and
                    // nothing else happens.
                    if (DependencyService.Get<IPermission>().CheckPermission("android.permission.CAMERA") == false)
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                e.Cancel = true;
                // The scan target ID comes after an underscore in the last path segment:
                // ".../openQrCode_12?x=1" gives "openQrCode_12", split into ["openQrCode", "12"],
                // so ScanQrCode(12); with no underscore the ID is -1. int.Parse throws if the
                // suffix is not a number.
                string[] parts = e.Url.Split(new char[] { '?' });
                string[] subParts = parts[0].Split(new char[] { '/' });
                string[] finaleParts = subParts[subParts.Length - 1].Split(new char[] { '_' });
                if (finaleParts.Length > 1)
                {
                    ScanQrCode(int.Parse(finaleParts[1]));
                }
                else
                {
                    ScanQrCode(-1);
                }
            }
            else if (e.Url.Contains(LoginPage.GetUrlAccueilWithUserType()) && !e.Url.Contains("MobileApp=") && (LoginPage.userType == UserType.ATC || LoginPage.userType == UserType.Administratifs))
            {
                // The new page's constructor adds the MobileApp marker, so its own load no longer
                // matches this branch. The event is not cancelled here, so this view keeps loading
                // too.
                WebViewPage webViewPage = new WebViewPage(true, e.Url, false, true);
                MainPage.OpenOtherPage(webViewPage, MasterPage.activePageName);
            }
            else if (navigatingCancel == false && isFirstLoading == false && isAtcChange == false && isFirstLoadingAlreadyLogin == false)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // On Android the white cover and loading indicator go up for every URL except
                    // documents and PDFs.
                    if (!e.Url.Contains("OpenExtranetPDF.aspx") && !e.Url.Contains("OpenExtranetDocument.aspx") && !e.Url.Contains(".pdf"))
                    {
                        boxView.IsVisible = true;
                        RefreshLoadingVisible();
                    }
                }

                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Blacklisted URLs are left to the web view with no further handling.
                    if (IsBlacklistUrl(e.Url))
                    {
                        return;
                    }
                    if (IsDownload(e.Url))
                    {
                        // On iOS a download first resets this view to the active URL (with the
                        // MobileApp marker once) and then hands the file URL to the system.
                        webView.Source = activeUrl.Contains("MobileApp=") ? activeUrl : activeUrl + (activeUrl.Contains("?") ? "&" : "?") + "MobileApp=" + App.CurrentDevice;
                        Device.OpenUri(new Uri(e.Url));
                        return;
                    }
                    else
                    {
                        if(MainPage.DetailNavigation != null)
                        {
                            // When the top page of the detail navigation is the PDF reader,
                            // navigation in this view is cancelled.
                            if(MainPage.DetailNavigation.Navigation.NavigationStack[MainPage.DetailNavigation.Navigation.NavigationStack.Count-1].Title == "LECTEUR DE PDF")
                            {
                                e.Cancel = true;
                                return;
                            }
                        }
                    }
                }

                // During logout, navigations are left to the web view; WebOnEndNavigating then
                // opens LoginPage.
                if (isLogout == true)
                {
                    return;
                }

                // URLs outside both configured domains, and office document links, are cancelled
                // here with the overlays hidden. iOS downloads have already returned above, so
                // downloads reach this on other platforms.
                if (IsAboutBlank(e.Url) || IsDownload(e.Url))
                {
                    e.Cancel = true;
                    boxView.IsVisible = false;
                    busyIndicator.IsBusy = false;
                    if(cancelOpenUriAfterBack_iOS == false)
                    {
                        Device.OpenUri(new Uri(e.Url));
                    }
                    else
                    {
                        MainPage.OpenMainPage();
                        MasterPage.RefreshSelectedItemInMaster("ACCUEIL");
                    }
                    return;
                }
                // Document and PDF links open in a PdfPage and are cancelled here; on iOS, Google
                // Drive links are left to the web view.
                if (e.Url.Contains("OpenExtranetPDF.aspx") || e.Url.Contains("OpenExtranetDocument.aspx") || e.Url.Contains(".pdf"))
                {
                    if (Device.RuntimePlatform == Device.iOS && e.Url.Contains("https://drive.google.com"))
                    {
                        return;
                    }
                    MainPage.OpenSpecificPage(new PdfPage(e.Url), "LECTEUR DE PDF");
                    e.Cancel = true;
                }
                else
                {
                    boxView.IsVisible = true;
                    busyIndicator.IsBusy = true;
                    string urlPath = navSitefinityJson.GetResponseUrlName(e.Url.Split(new char[] { '?' })[0]);

                    // The "Extranet" page name is treated as the home page and the master menu
                    // highlights ACCUEIL.
                    if (urlPath == "Extranet")
                    {
                        urlPath = "Accueil";
                        MasterPage.RefreshSelectedItemInMaster("ACCUEIL");
                    }

                    // A navigation within the same page name loads in place with the overlays
                    // showing until WebOnEndNavigating hides them. A change of page name is
                    // recorded in activePageName first.
                    if (MasterPage.activePageName.ToLower() != urlPath.ToLower())
                    {
                        MasterPage.activePageName = urlPath;
                        // On iOS, login_check URLs keep loading in this view even though the page
                        // name changed.
                        if (Device.RuntimePlatform == Device.iOS && e.Url.Contains("login_check"))
                        {

                        }
                        else
                        {
                            // Home-page navigations, and the bare home URL when usersMultiLogin is
                            // set, stay in this view.
                            if (urlPath == "Accueil")
                            {
                                return;
                            }

                            if(e.Url.Split(new char[] {'?'})[0] == LoginPage.GetUrlAccueilWithUserType())
                            {
                                if(LoginPage.usersMultiLogin != null)
                                {
                                    return;
                                }
                            }

                            // Otherwise the load is cancelled, this view's overlays and refresh
                            // spinner are cleared, and the URL opens as a new WebViewPage.
                            e.Cancel = true;
                            boxView.IsVisible = false;
                            busyIndicator.IsBusy = false;
                            UpdatePullToRefreshState(false);
                            WebViewPage webViewPage = new WebViewPage(true, e.Url, false, true);
                            MainPage.OpenOtherPage(webViewPage, MasterPage.activePageName);
                           
                        }
                    }
                }
            }
            else
            {
                // MultiTiersIndex URLs keep navigatingCancel raised, so suppression lasts across
                // that step.
                if(e.Url.Contains("MultiTiersIndex") == false)
                {
                    navigatingCancel = false;
                }
            }
        }

        /// <summary>
        /// A searchId other than -1 opens ScanQrCodePage for that ID. -1 opens a generic ZXing
        /// scanner whose result opens a search page.
        /// </summary>
        private void ScanQrCode(int searchId)
        {
            if(searchId != -1)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    MainPage.OpenSpecificPage(new ScanQrCodePage(searchId),"SCANNER VOS CODES BARRES");
                }
                else
                {
                    MainPage.OpenOtherPage(new ScanQrCodePage(searchId), "SCANNER VOS CODES BARRES");
                }
                return;
            }
            
            ZXing.Net.Mobile.Forms.ZXingScannerPage scanPage = new ZXing.Net.Mobile.Forms.ZXingScannerPage();
            NavigationPage.SetHasBackButton(scanPage, false);
            // The scanner is stopped at once so a second result is not handled. Page changes are
            // posted to the main thread because the callback may run elsewhere.
            scanPage.OnScanResult += (result) =>
            {
                // Stop scanning
                scanPage.IsScanning = false;
                var format = result.BarcodeFormat.ToString();
                // Pop the page and show the result
                Device.BeginInvokeOnMainThread(() => {
                    MainPage.CloseSpecificPage();
                    // The scanned text is URL-escaped into the search query, e.g. "AB 12" becomes
                    // "?search=AB%2012".
                    WebViewPage webViewPage = new WebViewPage(true, PCLAppConfig.ConfigurationManager.AppSettings["BackECommercePath_Search"] + "?search=" + Uri.EscapeDataString(result.Text), false, true);
                    MainPage.OpenOtherPage(webViewPage, MasterPage.activePageName);
                });
            };

            // Android pushes scanner pages with OpenSpecificPage and other platforms use
            // OpenOtherPage.
            if (Device.RuntimePlatform == Device.Android)
            {
                MainPage.OpenSpecificPage(scanPage,"SCANNER VOTRE CODE BARRE");
            }
            else
            {
                MainPage.OpenOtherPage(scanPage, "SCANNER VOTRE CODE BARRE");
            }
        }

        /// <summary>
        /// The iOS blacklist is a semicolon-separated setting; a URL matches if it contains any
        /// entry as a substring.
        /// </summary>
        private bool IsBlacklistUrl(string url)
        {
            string[] blacklist = ConfigurationDynamic.AppSettings["BlacklistUrl_iOS"].Split(new char[] { ';' });
            foreach (string item in blacklist)
            {
                if (url.Contains(item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when the lowercased URL contains neither configured domain. The settings
        /// are not lowercased, so they are matched as written.
        /// </summary>
        private bool IsAboutBlank(string url)
        {
            string urlDomain = PCLAppConfig.ConfigurationManager.AppSettings["UrlDomain"];
            string urlDomainFarmleap = PCLAppConfig.ConfigurationManager.AppSettings["UrlDomainFarmleap"];
            if (url.ToLower().Contains(urlDomain) || url.ToLower().Contains(urlDomainFarmleap))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Substring test on the whole URL, query included: "report.xlsx" matches at "xls", and
        /// ".doc" also matches ".docx".
        /// </summary>
        private bool IsDownload(string url)
        {
            string[] extentionable = new string[] { "xls", "xlsx", "doc", "docx", "txt", "rtf" };
            foreach (string ext in extentionable)
            {
                if (url.Contains("." + ext))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs after a load completes; a null URL is ignored and leaves every flag unchanged.
        /// </summary>
        private void WebOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            if (e.Url == null)
            {
                return;
            }

            UpdatePullToRefreshState(false);

            // The first-load sequence spans two completed loads: isFirstLoading turns into
            // isFirstLoadingNoChange at the first, and that flag is cleared at the next.
            if (isFirstLoadingNoChange == true)
            {
                isFirstLoadingNoChange = false;
            }

            if (isFirstLoadingNoChange == false && isLogout == false)
            {
                boxView.IsVisible = false;
                busyIndicator.IsBusy = false;
                layoutLoadTimeOut.IsVisible = false;
                layoutFirstLoading.IsVisible = false;
                if (App.CheatModeActivated == true && MainPage.DisplayUrlActivated == true)
                {
                    // Shows elapsed time since the URL display layout was built, e.g. 1250 ms.
                    labelLoadPage.Text = (CurrentTimeMillis() - millisLoadPage) + " ms";
                }
            }

            if (isLogout == true)
            {
                isLogout = false;
                MainPage.OpenPageWithoutNav(new LoginPage());
            }

            if (isFirstLoading == true)
            {
                isFirstLoading = false;
                isFirstLoadingNoChange = true;
            }

            if (isFirstLoadingAlreadyLogin == true)
            {
                isFirstLoadingAlreadyLogin = false;
            }

            // After the first completed load of a page created with isAtcChange, its navigations
            // are handled normally.
            if (isAtcChange == true)
            {
                isAtcChange = false;
            }
        }

        /// <summary>
        /// During the first load after login, the full-screen first-loading layout replaces the
        /// busy indicator; otherwise the indicator shows.
        /// </summary>
        private void RefreshLoadingVisible()
        {
            if (isFirstLoading == true)
            {
                busyIndicator.IsBusy = false;
                layoutFirstLoading.IsVisible = true;
            }
            else
            {
                busyIndicator.IsBusy = true;
                layoutFirstLoading.IsVisible = false;
            }
        }

        //Get the content of the web view page
        private Layout GetWebViewContent()
        {
            // Opaque white cover over the web view that hides partial page loads; BoxView starts
            // visible, so it covers the first load until WebOnEndNavigating hides it.
            boxView = new BoxView
            {
                Color = Xamarin.Forms.Color.FromHex("FFFFFF"),
                WidthRequest = 1000,
                HeightRequest = 1000
            };

            busyIndicator = new Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator
            {
                AnimationType = WebViewConfig.AnimationTypes,
                ViewBoxWidth = 150,
                ViewBoxHeight = 150,
                Title = "Chargement…",
                TextColor = WebViewConfig.AnimationColor,
                Duration = (float)(WebViewConfig.AnimationDuration)
            };

            // Building the timeout panel also starts the timeout timer, unless a logout is
            // running.
            layoutLoadTimeOut = GetLoadTimeOutContent();
            layoutLoadTimeOut.IsVisible = false;

            layoutFirstLoading = LoginPage.GetLoginLoadingLayout();

            // The pull-to-refresh command and the Refreshing handler both go to
            // PullToRefreshEvent.
            refreshView = new RefreshView
            {
                Content = webView,
                RefreshColor = ColorAppli.Color1,
            };
            refreshView.Command = new Command(() =>
            {
                PullToRefreshEvent();
            });

            // Children are stacked in add order, the last on top: web view, white cover,
            // first-loading layout, busy indicator, timeout panel. All of them fill the parent.
            RelativeLayout relativelayout = new RelativeLayout { BackgroundColor = Xamarin.Forms.Color.White };

            //Add refresh layout
            relativelayout.Children.Add(refreshView,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
             );

            //Add box view to the relative layout
            relativelayout.Children.Add(boxView,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
             );

            //Add first loading layout to the relative layout
            relativelayout.Children.Add(layoutFirstLoading,
               Constraint.Constant(0),
               Constraint.Constant(0),
               Constraint.RelativeToParent((parent) => { return parent.Width; }),
               Constraint.RelativeToParent((parent) => { return parent.Height; })
            );

            //Add busy indicator to the relative layout
            relativelayout.Children.Add(busyIndicator,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
             );

            //Add load time out to the relative layout
            relativelayout.Children.Add(layoutLoadTimeOut,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
             );

            // Sets which overlay shows for the initial load.
            RefreshLoadingVisible();

            if (isTabbedShortcut == true)
            {
                if (App.TabbedUrls.Count > 0)
                {
                    StackLayout tabbedMenu = TabbedsHelper.GetTabbedsLayout();

                    StackLayout stackLayoutFinal = new StackLayout();
                    stackLayoutFinal.VerticalOptions = LayoutOptions.FillAndExpand;
                    stackLayoutFinal.Spacing = 0;
                    // The small height request with FillAndExpand lets the web view area take the
                    // remaining space above the tabbed menu.
                    relativelayout.HeightRequest = 50;
                    relativelayout.VerticalOptions = LayoutOptions.FillAndExpand;

                    stackLayoutFinal.Children.Add(relativelayout);
                    stackLayoutFinal.Children.Add(tabbedMenu);
                    return stackLayoutFinal;
                }
                else
                {
                    return relativelayout;
                }
            }
            else
            {
                return relativelayout;
            }
        }

        /// <summary>
        /// Debug layout: the source URL, then a load-time label, then the normal content.
        /// </summary>
        private Layout GetWebViewContentWithUrl(string source)
        {
            StackLayout stackLayout = new StackLayout();
            stackLayout.BackgroundColor = Xamarin.Forms.Color.White;
            stackLayout.Spacing = 0;

            Label labelTitle = new Label
            {
                Text = source,
                TextColor = Xamarin.Forms.Color.White,
                BackgroundColor = Xamarin.Forms.Color.FromHex("FA8072"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 0
            };

            // Taken before GetWebViewContent runs, so the time shown includes layout building and
            // page loading.
            millisLoadPage = CurrentTimeMillis();

            labelLoadPage = new Label
            {
                Text = "- ms",
                TextColor = Xamarin.Forms.Color.White,
                BackgroundColor = Xamarin.Forms.Color.FromHex("FF8C00"),
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 20,
                Margin = 0
            };

            stackLayout.Children.Add(labelTitle);
            stackLayout.Children.Add(labelLoadPage);
            stackLayout.Children.Add(GetWebViewContent());

            return stackLayout;
        }

        private void PullToRefresh_Refreshing(object sender, EventArgs args)
        {
            PullToRefreshEvent();
        }

        /// <summary>
        /// A reload is refused, and the spinner stopped, while the busy indicator or first-loading
        /// layout is showing. On the root page the home page is rebuilt without the tabbed menu;
        /// elsewhere activeUrl opens in a new page.
        /// </summary>
        private void PullToRefreshEvent()
        {
            UpdatePullToRefreshState(true);
            if (busyIndicator.IsBusy == false && layoutFirstLoading.IsVisible == false)
            {
                if (MainPage.IsRootPage() == true)
                {
                    if (Device.RuntimePlatform == Device.RuntimePlatform)
                    {
                        // Keeps the new home page's first navigations from being rerouted until
                        // its first load completes.
                        isFirstLoadingAlreadyLogin = true;
                    }
                    MainPage.CreateNavigationPage(new WebViewPage(false, "", false, true, null, null, false), false);
                }
                else
                {
                    MainPage.OpenOtherPage(new WebViewPage(true, activeUrl, false, true), MasterPage.activePageName);
                }
            }
            else
            {
                UpdatePullToRefreshState(false);
            }
        }

        /// <summary>
        /// Static, so other code can stop the spinner; it does nothing before any page has built
        /// its content.
        /// </summary>
        public static void UpdatePullToRefreshState(bool state)
        {
            if (refreshView != null)
            {
                refreshView.IsRefreshing = state;
            }
        }

        /// <summary>
        /// After LoadTimeOut seconds (int.Parse throws if the setting is not an integer), the
        /// timeout panel appears only if the busy indicator is still running. Returning false stops
        /// the timer after one run.
        /// </summary>
        private void SetCoolDownLoadTimeOut()
        {
            //Time to launch the time out
            Device.StartTimer(TimeSpan.FromSeconds(int.Parse(PCLAppConfig.ConfigurationManager.AppSettings["LoadTimeOut"])), () =>
            {
                if (busyIndicator.IsBusy == true)
                {
                    layoutLoadTimeOut.IsVisible = true;
                }
                return false; // runs only once
            });
        }

        //Get the load time out content
        private Layout GetLoadTimeOutContent()
        {
            // Bottom-aligned panel with the configured timeout message and two buttons.
            StackLayout stackLayoutFinal = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 0, 5)
            };

            Label label = new Label
            {
                Text = PCLAppConfig.ConfigurationManager.AppSettings["MessageLoadTimeOut"],
                TextColor = Xamarin.Forms.Color.Black,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 18
            };

            StackLayout stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End
            };

            Syncfusion.XForms.Buttons.SfButton buttonReturn = new Syncfusion.XForms.Buttons.SfButton();
            buttonReturn.Text = "Attendre";
            buttonReturn.WidthRequest = 150;
            // "Attendre" hides the panel and starts a new wait period.
            buttonReturn.Clicked += (object sender, EventArgs args) =>
            {
                layoutLoadTimeOut.IsVisible = false;
                SetCoolDownLoadTimeOut();
            };

            Syncfusion.XForms.Buttons.SfButton buttonReload = new Syncfusion.XForms.Buttons.SfButton();
            buttonReload.Text = "Recharger";
            buttonReload.WidthRequest = 150;
            // "Recharger" restarts the wait period and reopens the page the same way as
            // pull-to-refresh, without the busy-state check.
            buttonReload.Clicked += (object sender, EventArgs args) =>
            {
                layoutLoadTimeOut.IsVisible = false;
                SetCoolDownLoadTimeOut();
                if (MainPage.IsRootPage() == true)
                {
                    MainPage.CreateNavigationPage(new WebViewPage(false, "", false, true, null, null, false), false);
                }
                else
                {
                    MainPage.OpenOtherPage(new WebViewPage(true, activeUrl, false, true), MasterPage.activePageName);
                }
            };

            stackLayout.Children.Add(buttonReturn);
            stackLayout.Children.Add(buttonReload);

            if(isLogout == false)
            {
                SetCoolDownLoadTimeOut();
            }
         
            stackLayoutFinal.Children.Add(label);
            stackLayoutFinal.Children.Add(stackLayout);
            return stackLayoutFinal;
        }
    }
}
