// Stand-in for the phone as its user and the host see it: Android's launcher (MainActivity with a launcher or app-link
// intent), the touches and events a user or the outside world causes, one command at a time, each run on the phone's
// main thread until it is idle.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.OS;
using Firebase.Messaging;
using Xamarin.Essentials;
using XPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace ZendaRixDevice
{
    public partial class Phone
    {
        public const string Commands = "tap N | type N TEXTE | back | scan TEXTE | link URL | widget cotations|meteo [tap VUE] | push clé=valeur... "
            + "| notification | network on|off|slow [SECONDES] | grant PERMISSION | open URL | wait SECONDES | launch | install PAQUET | screen | quit";

        /// <summary>How long a command may keep the phone busy before the screen is shown anyway.</summary>
        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(30);
        public string DataDirectory { get; private set; }
        bool busy;

        Phone() { }

        /// <summary>Turns the phone on (data folder: dataDir, else $PHONE_DATA, else ~/.zendarix-phone) and starts the app
        /// like Android does: MainActivity with a launcher intent, or with a VIEW intent of intentUri (an app link).</summary>
        public static Phone Start(string dataDir = null, string intentUri = null)
        {
            dataDir = Path.GetFullPath(dataDir ?? Environment.GetEnvironmentVariable("PHONE_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zendarix-phone"));
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataDir);
            PhoneOS.Boot(typeof(ZendaRix.Droid.MainActivity).Assembly);
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            var phone = new Phone { DataDirectory = dataDir, vibrationsSeen = Vibration.Vibrations.Count, shareSeen = Share.LastRequest };
            phone.Run(() => PhoneOS.StartActivity(intentUri == null ? PhoneOS.LauncherIntent()
                : new Intent(Intent.ActionView, Android.Net.Uri.Parse(intentUri))));
            phone.Render();
            return phone;
        }

        /// <summary>The screen as it is now.</summary>
        public string Screen() => PhoneOS.Invoke(Render);

        /// <summary>Runs one command (see Commands), waits until the phone is idle and returns the new screen.</summary>
        public string Do(string commandLine)
        {
            var words = commandLine.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return Screen();
            var verb = words[0].ToLowerInvariant();
            var rest = words.Length > 1 ? words[1].Trim() : "";
            shownEvents.Clear();
            busy = false;
            switch (verb)
            {
                case "tap":
                    var target = Find(rest);
                    if (target?.Tap == null) return Note("rien à toucher sous ce numéro : " + rest);
                    Run(target.Tap);
                    break;
                case "type":
                    var parts = rest.Split(' ', 2);
                    var field = Find(parts[0]);
                    if (field?.Type == null) return Note("aucun champ de saisie sous ce numéro : " + parts[0]);
                    Run(() => field.Type(parts.Length > 1 ? parts[1] : ""));
                    break;
                case "back": Run(Back); break;
                case "scan": Run(() => Scan(rest)); break;
                case "link":
                    Run(() => { if (browsers.Count == 0) PhoneOS.Report("Aucune page web à l'écran"); else browsers[browsers.Count - 1].FollowLink(rest); });
                    break;
                case "widget": return Widget(rest);
                case "push": Run(() => Push(rest)); break;
                case "notification":
                    Run(() => { if (!NotificationManager.Instance.TapLast()) PhoneOS.Report("Aucune notification"); });
                    break;
                case "network":
                    var mode = rest.Split(' ', 2);
                    bool on = mode[0].ToLowerInvariant() != "off";
                    var delay = mode[0].ToLowerInvariant() == "slow" ? TimeSpan.FromSeconds(mode.Length > 1 ? double.Parse(mode[1], CultureInfo.InvariantCulture) : 60) : TimeSpan.Zero;
                    Run(() => { Connectivity.SetNetworkAccess(on ? NetworkAccess.Internet : NetworkAccess.None); PhoneOS.Online = on; PhoneOS.NetworkDelay = delay; });
                    break;
                case "grant": Run(() => PhoneOS.AnswerPermission(rest)); break;
                case "open": Run(() => PhoneOS.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(rest)))); break;
                case "wait":
                    var seconds = double.Parse(rest.Replace(',', '.'), CultureInfo.InvariantCulture);
                    Run(() => PhoneOS.Advance(TimeSpan.FromSeconds(seconds)));
                    break;
                case "launch": Run(() => PhoneOS.StartActivity(PhoneOS.LauncherIntent())); break;
                // An install here only records the package name with a fixed version "1.0" and
                // reads no package, unlike a real Android install, where the version comes from
                // the installed package.
                case "install": Run(() => PhoneOS.InstalledPackages[rest] = "1.0"); break;
                case "screen": break;
                default: return Note("commande inconnue : " + verb + "\ncommandes : " + Commands);
            }
            return Screen();
        }

        string Note(string text) => "(" + text + ")\n" + Screen();

        Target Find(string number) => int.TryParse(number, out var n) && n >= 1 && n <= targets.Count ? targets[n - 1] : null;

        void Run(Action action)
        {
            PhoneOS.Post(action);
            if (!PhoneOS.WaitIdle(IdleTimeout)) busy = true;
            PhoneOS.Invoke(() => { PhoneOS.SaveState(); return 0; });
        }

        // ---------------- what a command does on the main thread ----------------

        void Back()
        {
            var flyout = XPlatform.ShownPages().OfType<Xamarin.Forms.FlyoutPage>().LastOrDefault(f => f.IsPresented);
            if (PhoneOS.PermissionRequest != null) PhoneOS.AnswerPermission(null);
            else if (XPlatform.Alerts.Count > 0) XPlatform.AnswerAlert(false);
            else if (openCombo != null) openCombo = null;
            else if (popups.Count > 0) popups[popups.Count - 1].Dismiss();
            else if (flyout != null) flyout.IsPresented = false;
            else PhoneOS.CurrentActivity?.OnBackPressed();
        }

        void Scan(string text)
        {
            // The format is guessed from the text alone, whereas a real ZXing scan reports the
            // format of the code it decoded. Thirteen digits such as 4006381333931 give EAN_13,
            // eight digits give EAN_8, and any other text, even 12 digits, gives QR_CODE. The
            // result also carries no raw bytes and no result points.
            var format = Regex.IsMatch(text, "^[0-9]{13}$") ? ZXing.BarcodeFormat.EAN_13
                : Regex.IsMatch(text, "^[0-9]{8}$") ? ZXing.BarcodeFormat.EAN_8 : ZXing.BarcodeFormat.QR_CODE;
            if (scanners.Count == 0) PhoneOS.Report("Aucune caméra à l'écran");
            else scanners[scanners.Count - 1].RaiseScanResult(new ZXing.Result(text, null, null, format));
        }

        void Push(string arguments)
        {
            var values = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(arguments, "([^\\s=]+)=(\"([^\"]*)\"|'([^']*)'|(\\S*))"))
                values[m.Groups[1].Value] = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Success ? m.Groups[4].Value : m.Groups[5].Value;
            string Take(string key) { values.Remove(key, out var v); return v; }
            var topic = Take("topic");
            var title = Take("title");
            var body = Take("body");
            var notification = title != null || body != null ? new RemoteMessage.Notification { Title = title, Body = body } : null;
            var message = new RemoteMessage(topic != null ? "/topics/" + topic : "phone", values, notification);
            PhoneOS.Report(FirebaseMessaging.Instance.Deliver(message) ? "Message push reçu" : "Message push non reçu (sujet « " + topic + " » non abonné)");
        }

        string Widget(string arguments)
        {
            var words = arguments.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var provider = words.Length == 0 ? null
                : PhoneOS.AppTypes<AppWidgetProvider>().FirstOrDefault(t => t.Name.ToLowerInvariant().Contains(words[0].ToLowerInvariant()));
            if (provider == null) return Note("widget inconnu : " + arguments + " (widget cotations|meteo [tap VUE])");
            var id = PhoneOS.Invoke(() => AppWidgetManager.Instance.Place(provider));
            if (words.Length >= 3 && words[1] == "tap")
                Run(() =>
                {
                    var view = AppWidgetManager.Instance.Widgets[id].View?.Find(words[2]);
                    if (view?.Click == null) PhoneOS.Report("Rien à toucher sur le widget : " + words[2]);
                    else view.Click.Send();
                });
            else
                Run(() =>
                {
                    var update = new Intent(Application.Context, provider).SetAction(AppWidgetManager.ActionAppwidgetUpdate);
                    update.PutExtra(AppWidgetManager.ExtraAppwidgetIds, new[] { id });
                    PhoneOS.SendBroadcast(update);
                });
            var widget = PhoneOS.Invoke(() =>
            {
                var (type, view) = AppWidgetManager.Instance.Widgets[id];
                var label = type.GetCustomAttributes(typeof(BroadcastReceiverAttribute), false).OfType<BroadcastReceiverAttribute>().FirstOrDefault()?.Label ?? type.Name;
                return "== widget " + label + " ==\n" + (view?.Print() ?? "(vide)\n");
            });
            return widget + Screen();
        }
    }
}
