// Stand-in for Android.Webkit (CookieManager, WebSettings) and the Forms renderers of the web view (a small browser:
// each URL and each redirect hop raises the element's Navigating, pages are fetched from the back end with the phone's
// cookie store and no automatic redirect, then Navigated) and of the AppCompat tabbed page (bottom navigation view).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.OS;
using ARelativeLayout = Android.Widget.RelativeLayout;
using FrameLayout = Android.Widget.FrameLayout;
using Google.Android.Material.BottomNavigation;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using AContext = Android.Content.Context;

namespace Android.Webkit
{
    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();
        public CookieContainer Container { get; private set; } = new CookieContainer();
        /// <summary>
        /// Ignored in this stub, whereas Android sets whether the given web view accepts
        /// third-party cookies.
        /// </summary>
        public void SetAcceptThirdPartyCookies(Xamarin.Forms.Platform.Android.FormsWebView webView, bool accept) { }
        /// <summary>
        /// Swaps in a new container at once and takes no callback, unlike Android's
        /// RemoveAllCookies, which takes a callback and runs asynchronously.
        /// </summary>
        public void RemoveAllCookies() => Container = new CookieContainer();
    }

    public class WebSettings : Java.Lang.Object
    {
        /// <summary>
        /// Ignored in this stub, whereas Android sets whether the web view supports opening more
        /// than one window.
        /// </summary>
        public void SetSupportMultipleWindows(bool support) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The web view's browser: the page shown (URL, title, text, links).</summary>
    public class FormsWebView : global::Android.Views.View
    {
        static HttpClient client;
        static CookieContainer clientCookies;
        int generation;
        internal WebView Element;
        internal WebViewRenderer Renderer;

        public FormsWebView(AContext context) : base(context) { }
        public global::Android.Webkit.WebSettings Settings { get; } = new global::Android.Webkit.WebSettings();
        public string Url { get; private set; }
        public string Title { get; private set; }
        public string ContentType { get; private set; }
        public string Html { get; private set; }
        public string Error { get; private set; }
        public bool IsLoading { get; private set; }
        public List<string> TextLines { get; } = new List<string>();
        public List<(string Href, string Text)> Links { get; } = new List<(string, string)>();

        static HttpClient Client
        {
            get
            {
                var cookies = global::Android.Webkit.CookieManager.Instance.Container;
                if (client == null || clientCookies != cookies)
                {
                    clientCookies = cookies;
                    client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = true, CookieContainer = cookies });
                    client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (Linux; Android 13; wv) ZendaRixPhone/1.0");
                }
                return client;
            }
        }

        public void LoadUrl(string url) => Navigate(url);

        /// <summary>The user follows a link of the page shown (relative to its URL).</summary>
        public void FollowLink(string href) => Navigate(Url != null ? new Uri(new Uri(Url), href).ToString() : href);

        bool Alive(int gen) => gen == generation && !Renderer.IsDisposed && Platform.IsAttached(Element);

        async void Navigate(string url)
        {
            int gen = ++generation;
            var current = url;
            for (int hop = 0; hop < 20; hop++)
            {
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = current }, current);
                ((IWebViewController)Element).SendNavigating(args);
                if (args.Cancel || !Alive(gen)) { if (gen == generation) IsLoading = false; return; }
                IsLoading = true;
                // Like Android's web view, the page loads after LoadUrl has returned.
                await Task.Yield();
                if (!Alive(gen)) return;
                HttpResponseMessage response = null;
                string error = null;
                try
                {
                    if (!PhoneOS.Online) throw new HttpRequestException("net::ERR_INTERNET_DISCONNECTED");
                    // This phone's network reaches the back end on this machine only.
                    if (!new Uri(current).IsLoopback) throw new HttpRequestException("net::ERR_NAME_NOT_RESOLVED (" + new Uri(current).Host + ")");
                    if (PhoneOS.NetworkDelay > TimeSpan.Zero) await PhoneOS.Delay(PhoneOS.NetworkDelay);
                    response = await Client.GetAsync(current);
                }
                catch (Exception e) { error = e.Message; }
                if (!Alive(gen)) return;
                if (response != null && (int)response.StatusCode >= 300 && (int)response.StatusCode < 400 && response.Headers.Location != null)
                {
                    current = new Uri(new Uri(current), response.Headers.Location).ToString();
                    continue;
                }
                var body = response == null ? null : await response.Content.ReadAsStringAsync();
                if (!Alive(gen)) return;
                Show(current, response, body, error);
                IsLoading = false;
                Renderer.SourceFromBrowser(current);
                ((IWebViewController)Element).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = current }, current,
                    response != null && response.IsSuccessStatusCode ? WebNavigationResult.Success : WebNavigationResult.Failure));
                return;
            }
        }

        void Show(string url, HttpResponseMessage response, string body, string error)
        {
            Url = url;
            ContentType = response?.Content.Headers.ContentType?.MediaType;
            Error = error ?? (response != null && !response.IsSuccessStatusCode ? "HTTP " + (int)response.StatusCode : null);
            Html = ContentType == "text/html" ? body : null;
            Title = null; TextLines.Clear(); Links.Clear();
            if (Html == null) return;
            Title = Clean(Regex.Match(Html, "<title[^>]*>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups[1].Value);
            foreach (Match link in Regex.Matches(Html, "<a\\s[^>]*?href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                Links.Add((WebUtility.HtmlDecode(link.Groups[1].Value), Clean(link.Groups[2].Value)));
            var page = Regex.Replace(Html, "<(head|script|style|a)\\b.*?</\\1>", "\n", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            page = Regex.Replace(page, "<(br|p|div|h\\d|li|tr|ul|section|header|footer)\\b[^>]*>|</(p|div|h\\d|li|tr|ul|section|header|footer)>", "\n", RegexOptions.IgnoreCase);
            TextLines.AddRange(page.Split('\n').Select(Clean).Where(l => l.Length > 0));
        }

        static string Clean(string html) => Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", " ")), "\\s+", " ").Trim();
    }

    public class WebViewRenderer : ViewRenderer<WebView, FormsWebView>
    {
        bool ignoreSourceChanges;
        public WebViewRenderer(AContext context) : base(context) { }
        [Obsolete("This constructor is obsolete as of version 2.5. Please use WebViewRenderer(Context) instead.")]
        public WebViewRenderer() : base(Forms.Context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (Control == null) SetNativeControl(new FormsWebView(Context) { Renderer = this });
            if (e.NewElement != null) { Control.Element = e.NewElement; Load(); }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName && !ignoreSourceChanges) Load();
        }

        internal void SourceFromBrowser(string url)
        {
            ignoreSourceChanges = true;
            Element.SetValueFromRenderer(WebView.SourceProperty, new UrlWebViewSource { Url = url });
            ignoreSourceChanges = false;
        }

        void Load()
        {
            if (Element.Source is UrlWebViewSource source && !string.IsNullOrEmpty(source.Url)) Control.LoadUrl(source.Url);
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        /// <summary>
        /// A fixed bar height in this stub, whereas the Forms renderer lays out its bottom
        /// navigation view at the height it measures.
        /// </summary>
        const int BottomBarHeight = 154;
        public TabbedPageRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null || ChildCount > 0) return;
            if (e.NewElement.On<Xamarin.Forms.PlatformConfiguration.Android>().GetToolbarPlacement() == ToolbarPlacement.Bottom)
            {
                var bottom = new ARelativeLayout(Context);
                bottom.AddView(new FrameLayout(Context));
                // The bar gets no menu items and the frame gets no page view here, unlike the
                // Forms renderer, which adds one item per child page and shows the current page.
                bottom.AddView(new BottomNavigationView(Context));
                AddView(bottom);
            }
            else AddView(new FrameLayout(Context));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int width = r - l, height = b - t;
            if (GetChildAt(0) is ARelativeLayout bottom)
            {
                bottom.Layout(0, 0, width, height);
                bottom.GetChildAt(0).Layout(0, 0, width, height - BottomBarHeight);
                bottom.GetChildAt(1).Layout(0, height - BottomBarHeight, width, height);
            }
            else GetChildAt(0)?.Layout(0, 0, width, height);
        }
    }
}
