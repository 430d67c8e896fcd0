/*
 * Runs the app's flyout shell page. The constructor queues a store version check, sets flags from
 * whether saved files exist, builds the detail navigation and the flyout menu, and sets the
 * notification icon. The static methods all act on the single instance kept in mainPage and on
 * DetailNavigation, so they only work once the constructor has run. Detail is a NavigationPage
 * around either a bottom tab bar built from a per-user-type setting or the home web page alone.
 * Pages are pushed onto it with history trimmed so back leads home, and a redirect stored by
 * OpenPageRedirect is opened the next time the navigation is rebuilt.
 */
using ZendaRix.Object.CrossLatestVersionMivarel;
using ZendaRix.Object.File;
using ZendaRix.Object.Notification;
using ZendaRix.Pages;
using PCLAppConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using ZendaRix.Object;

namespace ZendaRix
{
    public partial class MainPage : FlyoutPage
    {
        public static bool firstRefreshMaster = false;
        public static bool DisplayUrlActivated = false;
        /// <summary>
        /// Shared by every static navigation method; null until CreateNavigationPage runs, which is
        /// why OnBackButtonPressed checks it.
        /// </summary>
        public static NavigationPage DetailNavigation = null;
        private NavSitefinityJson navSitefinityJson;
        /// <summary>
        /// ChangeIconNotif and CreateNavigationPage dereference this, so calling them before a
        /// MainPage exists throws NullReferenceException.
        /// </summary>
        private static MainPage mainPage;
        public static MasterPage masterPage;
        /// <summary>
        /// Empty string means no pending redirect; all three must be non-empty for
        /// RedirectAfterLogin to act.
        /// </summary>
        public static string redirectAfterLoginIdNotif = string.Empty;
        public static string redirectAfterLoginName = string.Empty;
        public static string redirectAfterLoginUrl = string.Empty;

        public MainPage()
        {
            InitializeComponent();

            //IOs gesture disable to prevent closing flyout menu without click on button
            IsGestureEnabled = Device.RuntimePlatform != "iOS";

            // Queued on the main thread so the alert can show without holding up construction. Any
            // exception, including a null result from DependencyService.Get when no implementation
            // is registered, is swallowed, so a failed check just shows nothing.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (await DependencyService.Get<ILatestVersionMivarel>().IsUsingLatestVersion() == false)
                    {
                        if (await DisplayAlert("Nouvelle version", "Une nouvelle version de l'application est disponible. Voulez-vous mettre à jour maintenant?", "Oui", "Non"))
                        {
                            await DependencyService.Get<ILatestVersionMivarel>().OpenAppInStore();
                        }
                    }
                }
                catch (Exception)
                {

                }
            });

            navSitefinityJson = new NavSitefinityJson();

            // Only the presence of the saved file matters; its content is not inspected.
            if (FileManager.ReadStringWithFileName(FileList.DisplayUrl) != null)
            {
                DisplayUrlActivated = true;
            }
            else
            {
                DisplayUrlActivated = false;
            }

            if (FileManager.ReadStringWithFileName(FileList.UserContact) != null)
            {
                LoginPage.isUserContact = true;
            }
            else
            {
                LoginPage.isUserContact = false;
            }

            // Must be assigned before CreateNavigationPage, which sets mainPage.Detail.
            mainPage = this;

            // The home page is created with an empty path, so the "?" test in CreateNavigationPage
            // fails and tab URLs are used unchanged.
            CreateNavigationPage(new WebViewPage(false, "", false, true, null, null, false), false);

            firstRefreshMaster = true;

            masterPage = new MasterPage();

            // The menu item is selected only when a user is logged in.
            if (LoginPage.userLogin != null)
            {
                MasterPage.RefreshSelectedItemInMaster("ACCUEIL");
            }

            Flyout = masterPage;

            Appearing += OnAppearing;

            // The icon shows the "exist" variant when at least one history entry has IsLu false.
            if (HistoNotifsHelper.HistoNotifs != null)
                ChangeIconNotif(HistoNotifsHelper.HistoNotifs.Count(p => !p.IsLu) > 0 ? true : false);
            else
                ChangeIconNotif(false);
        }

        public static void ChangeIconNotif(bool isExist)
        {
            // The icon is always set on the last toolbar item; Last() throws
            // InvalidOperationException if the toolbar has no items.
            if (isExist)
                mainPage.ToolbarItems.Last().IconImageSource = "IconNotifTopExist";
            else
                mainPage.ToolbarItems.Last().IconImageSource = "IconNotifTop";
        }

        private void OnAppearing(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns to the home tab (index 0) and resets the menu selection.
        /// </summary>
        void Item_Main_Clicked(object sender, EventArgs e)
        {
            OpenMainPage();
            MasterPage.RefreshSelectedItemInMaster("ACCUEIL");
        }

        /// <summary>
        /// An empty name still sets an empty title but leaves lastTitleName unchanged; a null name
        /// passes the check and then throws on ToUpper.
        /// </summary>
        public static void SetPageTitle(ContentPage page, string name)
        {
            if (name != "")
            {
                NavSitefinityJson.lastTitleName = name;
            }
            page.Title = name.ToUpper();
        }

        public static void CreateNavigationPage(WebViewPage rootPage, bool navigatingCancel = false)
        {
            // Tabs are rebuilt on every call from the current user type, so a login change is
            // reflected here.
            SetupTabbedUrls(LoginPage.userType);

            MasterPage.activePageName = "ACCUEIL";

            if(App.TabbedUrls.Count > 0)
            {
                var tabbedPage = new EnhancedTabbedPage
                {
                    Title = ConfigurationManager.AppSettings["AppName"].ToUpper(),
                    SelectedTabColor = ColorAppli.Color2,
                    UnselectedTabColor = Xamarin.Forms.Color.Black,
                    BarBackgroundColor = ColorAppli.BackgroundColorTabbedNav
                };

                // Android-only settings: tabs sit at the bottom and swiping between them is
                // disabled.
                tabbedPage.On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
                tabbedPage.On<Android>().SetIsSwipePagingEnabled(false);

                // The home page is always tab 0, which is why OpenOtherPage adds 1 to an
                // App.TabbedUrls index.
                rootPage.IconImageSource = "nav_home";
                tabbedPage.Children.Add(rootPage);

                foreach(var url in App.TabbedUrls)
                {
                    // Entries starting with "appli:" are not web pages; only "appli:notifs" adds a
                    // page, and the others add no tab.
                    if (url.Url.StartsWith("appli:"))
                    {
                        if (url.Url.Split(':')[1] == "notifs")
                        {
                            tabbedPage.Children.Add(new Pages.SendNotificationTC_Page(url.Title, url.IconImageSource));
                        }
                        continue;
                    }

                    string urlToOpen;

                    if (rootPage.path.Contains("?"))
                    {
                        urlToOpen = url.Url + "?" + rootPage.path.Split('?')[1];
                    }
                    else
                    {
                        urlToOpen = url.Url;
                    }

                    tabbedPage.Children.Add(new WebViewPage(true, urlToOpen, false, navigatingCancel, url.Title, url.IconImageSource, false));
                }

                DetailNavigation = new NavigationPage(tabbedPage)
                {
                    BarBackgroundColor = ColorAppli.BarBackgroundColor,
                    BarTextColor = ColorAppli.BarTextColor
                };
            }
            else
            {
                DetailNavigation = new NavigationPage(rootPage)
                {
                    BarBackgroundColor = ColorAppli.BarBackgroundColor,
                    BarTextColor = ColorAppli.BarTextColor
                };
            }


            SetPageTitle(rootPage, LoginPage.GetNameAccueilWithUserType());

            mainPage.Detail = DetailNavigation;

            // Consumes a pending redirect now that Detail exists.
            RedirectAfterLogin();
        }

        public static void SetupTabbedUrls(UserType userType)
        {
            // Any user type not listed below keeps the "TabbedUrls" key.
            string configName = "TabbedUrls";
            if (userType == UserType.Collaborateur) { configName = "TabbedUrlsCollab"; }
            else if (userType == UserType.ATC) { configName = "TabbedUrlsTC"; }
            else if (userType == UserType.Administratifs) { configName = "TabbedUrlsAdmin"; }
            

            App.TabbedUrls = new List<TabbedUrl>();
            if (!String.IsNullOrEmpty(ConfigurationDynamic.AppSettings[configName]))
            {
                foreach (var tabbedUrl in ConfigurationDynamic.AppSettings[configName].Split(';'))
                {
                    App.TabbedUrls.Add(new TabbedUrl
                    {
                        Title = tabbedUrl.Split(',')[0],
                        IconImageSource = tabbedUrl.Split(',')[1],
                        Url = tabbedUrl.Split(',')[2]
                    });
                }
            }
        }

        /// <summary>
        /// tabbedIndex is a tab position where 0 is the home page.
        /// </summary>
        public static void OpenMainPage(int tabbedIndex = 0)
        {
            MasterPage.activePageName = "ACCUEIL";
            WebViewPage.activeUrl = LoginPage.GetUrlAccueilWithUserType();
            NavSitefinityJson.lastTitleName = "ACCUEIL";

            // An exact type check, so a subclass of EnhancedTabbedPage would not switch tabs.
            if (DetailNavigation.RootPage.GetType() == typeof(EnhancedTabbedPage))
            {
                ((EnhancedTabbedPage)DetailNavigation.RootPage).CurrentPage = ((EnhancedTabbedPage)DetailNavigation.RootPage).Children[tabbedIndex];
            }

            // Not awaited; the method returns before the pop finishes.
            DetailNavigation.PopToRootAsync();
        }

        public static void OpenOtherPage(WebViewPage page, string name)
        {
            int index = 0;
            bool found = false;
            // Matching uses the current activeUrl with its query removed, not the page's own URL.
            // With TabbedUrls [A, B] and activeUrl "B?x=1", index becomes 1 and tab 2 is selected
            // instead of pushing a page.
            var url = WebViewPage.activeUrl.Split('?')[0];

            foreach (var u in App.TabbedUrls)
            {
                if (url == u.Url)
                {
                    found = true;
                    break;
                }
                index++;
            }

            if (found)
            {
                OpenMainPage(index + 1);
                return;
            }

            // The home URL also returns to the first tab rather than pushing a page.
            if (url == LoginPage.GetUrlAccueilWithUserType())
            {
                OpenMainPage();
                return;
            }

            SetPageTitle(page, name);
            DetailNavigation.PushAsync(page);

            //remove NavStack history to not go backward
            var lastIndex = DetailNavigation.Navigation.NavigationStack.Count;
            // Keeps the stack at home plus the current page: [root, P1] after pushing P2 has count
            // 3, so index 1 (P1) is removed, leaving [root, P2].
            if (lastIndex > 2) { DetailNavigation.Navigation.RemovePage(DetailNavigation.Navigation.NavigationStack[lastIndex - 2]); }
        }

        public static void OpenOtherPage(ContentPage page, string name)
        {
            SetPageTitle(page, name);
            DetailNavigation.PushAsync(page);

            //remove NavStack history to not go backward
            var lastIndex = DetailNavigation.Navigation.NavigationStack.Count;
            if (lastIndex > 2) { DetailNavigation.Navigation.RemovePage(DetailNavigation.Navigation.NavigationStack[lastIndex - 2]); }
        }

        /// <summary>
        /// Unlike OpenOtherPage, history is kept, so back returns to the previous page.
        /// </summary>
        public static void OpenSpecificPage(ContentPage page, string name)
        {
            SetPageTitle(page, name);
            DetailNavigation.PushAsync(page);
        }

        public static void CloseSpecificPage()
        {
            DetailNavigation.PopAsync();
        }

        public static bool IsRootPage()
        {
            // True when only the root page is on the stack.
            return DetailNavigation.Navigation.NavigationStack.Count > 1 ? false : true;
        }

        public static void OpenPageWithoutNav(ContentPage page)
        {
            // Replaces the whole application page, dropping the flyout and detail navigation.
            Xamarin.Forms.Application.Current.MainPage = page;
        }

        /// <summary>
        /// Returning true consumes the back press; false lets the platform handle it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (DetailNavigation != null)
            {

                if (IsRootPage())
                {
                    // At the root on another tab, back first returns to the home tab; only on tab
                    // 0 is the press passed on.
                    if (DetailNavigation.RootPage is Xamarin.Forms.TabbedPage rootTabbedPage && rootTabbedPage.CurrentPage != rootTabbedPage.Children[0])
                    {
                        OpenMainPage();
                        return true;
                    }
                    return false;
                }

                //back from any page to accueil
                if (DetailNavigation.Navigation.NavigationStack.Count <= 2)
                {
                    MasterPage.activePageName = "ACCUEIL";
                    MasterPage.RefreshSelectedItemInMaster("ACCUEIL");
                }

                DetailNavigation.PopAsync();

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only stores the target; it is opened by RedirectAfterLogin when CreateNavigationPage
        /// next runs.
        /// </summary>
        public static void OpenPageRedirect(string idNotif, string name, string url)
        {
            redirectAfterLoginIdNotif = idNotif;
            redirectAfterLoginName = name;
            redirectAfterLoginUrl = url;
        }

        public static void RedirectAfterLogin()
        {
            if (redirectAfterLoginIdNotif != string.Empty && redirectAfterLoginName != string.Empty && redirectAfterLoginUrl != string.Empty)
            {
                MasterPage.activePageName = redirectAfterLoginName;
                OpenOtherPage(new WebViewPage(true, redirectAfterLoginUrl, false, true, null, null, true),
                    redirectAfterLoginName);

                // Cleared after opening so the redirect fires only once.
                redirectAfterLoginIdNotif = string.Empty;
                redirectAfterLoginName = string.Empty;
                redirectAfterLoginUrl = string.Empty;
            }
        }    
        
        private void ToolbarItemNotif_Clicked(object sender, EventArgs e)
        {
            // Uses the trimming overload, so the notification history replaces any pushed page
            // above home.
            OpenOtherPage(new HistoNotifsPage(), "NOTIFICATIONS");
        }
    }
}
