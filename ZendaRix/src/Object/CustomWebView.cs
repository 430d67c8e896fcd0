using Xamarin.Forms;

namespace ZendaRix.Object
{
    /** Vue web dessinée par CustomWebViewRenderer (Android) */
    public class CustomWebView : WebView
    {
    }
}
