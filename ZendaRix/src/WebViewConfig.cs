/*
 * Busy-indicator settings: the color comes from ColorAppli.Color1, and the animation type and
 * duration are parsed from the app settings on every read.
 */
using System;
using System.Globalization;
using PCLAppConfig;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;

namespace ZendaRix
{
    /// <summary>
    /// Apparence des indicateurs de chargement.
    /// </summary>
    public class WebViewConfig
    {
        public static Color AnimationColor => ColorAppli.Color1;

        /// <summary>
        /// A missing value, or a name that matches no AnimationTypes member, throws on read. The
        /// match is case-sensitive.
        /// </summary>
        public static AnimationTypes AnimationTypes => (AnimationTypes)Enum.Parse(typeof(AnimationTypes), ConfigurationManager.AppSettings["AnimationType"]);

        /// <summary>
        /// Parsed with the invariant culture, so "1.5" reads as 1.5 even on a device whose locale
        /// uses a decimal comma.
        /// </summary>
        public static double AnimationDuration => double.Parse(ConfigurationManager.AppSettings["AnimationDuration"], CultureInfo.InvariantCulture);
    }
}
