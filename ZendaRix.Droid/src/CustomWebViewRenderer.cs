/*
 * Android renderer for CustomWebView that, once the native WebView exists, disables
 * multiple-window support and lets the cookie manager accept third-party cookies for that view.
 */
using System;
using Android.Webkit;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(ZendaRix.Object.CustomWebView), typeof(ZendaRix.Droid.CustomWebViewRenderer))]
namespace ZendaRix.Droid
{
    [Obsolete]
    public class CustomWebViewRenderer : WebViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            // Control is null until the base renderer has created the native WebView, so the
            // settings are applied only once it exists.
            if (base.Control != null)
            {
                Control.Settings.SetSupportMultipleWindows(false);
                CookieManager.Instance.SetAcceptThirdPartyCookies(Control, true);
            }
        }
    }
}
