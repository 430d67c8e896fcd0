/*
 * Exposes the application colours as static read-only Color values. Each one is parsed once with
 * Color.FromHex from the app-settings key of the same name.
 */
using PCLAppConfig;
using Xamarin.Forms;

namespace ZendaRix
{
    public class ColorAppli
    {
        /// <summary>
        /// All fields are set together during static initialization, so the settings must be loaded
        /// before any member of this class is first read.
        /// </summary>
        public readonly static Color BarBackgroundColor = Color.FromHex(ConfigurationManager.AppSettings["BarBackgroundColor"]);
        public readonly static Color BarTextColor = Color.FromHex(ConfigurationManager.AppSettings["BarTextColor"]);
        public readonly static Color Color1 = Color.FromHex(ConfigurationManager.AppSettings["Color1"]);
        public readonly static Color Color2 = Color.FromHex(ConfigurationManager.AppSettings["Color2"]);
        public readonly static Color ColorSelectionListView = Color.FromHex(ConfigurationManager.AppSettings["ColorSelectionListView"]);

        public readonly static Color BackgroundColorLogin = Color.FromHex(ConfigurationManager.AppSettings["BackgroundColorLogin"]);
        public readonly static Color BackgroundColorNav = Color.FromHex(ConfigurationManager.AppSettings["BackgroundColorNav"]);
        public readonly static Color BackgroundColorTabbedNav = Color.FromHex(ConfigurationManager.AppSettings["BackgroundColorTabbedNav"]);
    }
}
