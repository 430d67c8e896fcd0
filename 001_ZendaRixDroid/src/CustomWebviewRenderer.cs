using System;
using Android.Webkit;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

namespace ZendaRix.Droid
{
    [Obsolete]
    public class CustomWebViewRenderer : WebViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (base.Control != null)
            {
                Control.Settings.SetSupportMultipleWindows(false);
                CookieManager.Instance.SetAcceptThirdPartyCookies(Control, true);
            }
        }
    }
}
