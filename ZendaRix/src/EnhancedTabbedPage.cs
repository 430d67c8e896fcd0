using Xamarin.Forms;

namespace ZendaRix
{
    /** Page à onglets dessinée par EnhancedTabbedPageRenderer (Android) */
    public class EnhancedTabbedPage : TabbedPage
    {
    }
}
