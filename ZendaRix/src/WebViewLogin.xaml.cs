/*
 * Logs a user in by loading a web login URL in a WebView and reacting to the navigation that
 * follows. A URL containing /echecconnexionmobileapp sends the app back to LoginPage with an error
 * flag, and any other URL replaces the root with MainPage. While this happens, either a busy
 * indicator or the login loading layout fills layoutLoading.
 */
using System;
using PCLAppConfig;
using ZendaRix.Object.Notification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewLogin : ContentPage
    {
        /// <summary>
        /// Lets webView_Navigating ignore the event raised by loading the initial Source, so only
        /// the navigation after it decides the outcome.
        /// </summary>
        private bool firstLoad = true;

        /// <summary>
        /// The credentials are kept in static fields, so they stay readable after this page is
        /// replaced.
        /// </summary>
        public static string scsCodeExtranet;
        public static string scsPwd;

        public WebViewLogin(string identifiant, string motDePasse, bool isLoginLoadingLayout = false)
        {

            scsCodeExtranet = identifiant;
            scsPwd = motDePasse;

            InitializeComponent();

            HistoNotifsHelper.RefreshHistoNotifs(LoginPage.userLogin.ID);

            firstLoad = true;
            
            if(isLoginLoadingLayout)
            {                
                layoutLoading.Content = LoginPage.GetLoginLoadingLayout();
            }
            else
            {
                layoutLoading.Content = new Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator()
                {
                    TextColor = WebViewConfig.AnimationColor,
                    AnimationType = WebViewConfig.AnimationTypes,
                    Duration = (float)WebViewConfig.AnimationDuration,
                    Title = "Authentification...",
                    ViewBoxWidth = 150,
                    ViewBoxHeight = 150
                };
            }

            // The setting must equal "true" exactly. In that mode the customer name comes from
            // LoginPage.CustomerName, otherwise from the CustomerName app setting.
            if (ConfigurationManager.AppSettings["MultiDataBase"] == "true")
            {                
                webView.Source = ConfigurationManager.AppSettings["UrlWebLogin"] + Cookies.GetUrlSetCookie(identifiant, motDePasse, false) + "&CustomerName=" + LoginPage.CustomerName;
            }
            else
            {
                webView.Source = ConfigurationManager.AppSettings["UrlWebLogin"] + Cookies.GetUrlSetCookie(identifiant, motDePasse, false) + "&CustomerName=" + ConfigurationManager.AppSettings["CustomerName"];
            }
        }

        void webView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (!firstLoad)
            {
                if (e.Url.Contains("/echecconnexionmobileapp"))
                {
                    // On failure the stay-connected data is reset and App.isDisplayLoginError is
                    // set before the new LoginPage is created.
                    LoginPage.ResetFileStayConnectedAppli();
                    App.isDisplayLoginError = true;
                    Application.Current.MainPage = new LoginPage();
                }
                else
                {
                    Application.Current.MainPage = new MainPage();
                }
            }
            else
            {
                firstLoad = false;
            }
        }

        void webView_Navigated(object sender, WebNavigatedEventArgs e)
        {
        }
    }
}
