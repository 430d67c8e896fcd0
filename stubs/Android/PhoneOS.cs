// Stand-in for the phone's operating system (Android.OS and the system side of Android.App/Content): the main thread's
// looper (one queue, a SynchronizationContext counting async-void work, idle detection), the virtual clock of timers,
// the installed app (its "APK" is the head assembly, manifest and resources embedded), activities, broadcasts, services,
// permissions, installed packages and the events the phone reports on screen.
using System;
using System.Collections.Generic;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        internal Bundle() { }
    }

    public enum BuildVersionCodes { O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION { public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu; }
    }

    public static class PhoneOS
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly string[] Dangerous = { "android.permission.CAMERA", "android.permission.ACCESS_FINE_LOCATION",
            "android.permission.ACCESS_COARSE_LOCATION", "android.permission.READ_EXTERNAL_STORAGE",
            "android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.RECORD_AUDIO", "android.permission.POST_NOTIFICATIONS" };

        // ---------------- main thread ----------------
        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static long posted, idleAt;
        static int httpInFlight;
        public static Thread MainThread { get; private set; }
        static MainThreadContext Context = new MainThreadContext();
        /// <summary>True while the user must answer something on screen (an alert): work awaiting it does not keep the phone busy.</summary>
        public static Func<bool> WaitsForUser;
        /// <summary>The platform's layout pass, run when the queue has emptied after work; returns true when it changed something.</summary>
        public static Func<bool> Render;
        public static TimeSpan QuietPeriod = TimeSpan.FromMilliseconds(40);
        public static bool IsMainThread => Thread.CurrentThread == MainThread;

        public static void Post(Action action)
        {
            lock (gate) { queue.Enqueue(action); posted++; Monitor.PulseAll(gate); }
        }

        /// <summary>Runs an action on the main thread and waits for it (from another thread).</summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (IsMainThread) return func();
            T result = default; Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { result = func(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw new InvalidOperationException(error.Message, error);
            return result;
        }

        /// <summary>Waits until the queue is empty, no async work is pending and no HTTP request is in flight.</summary>
        public static bool WaitIdle(TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            lock (gate)
            {
                long target = posted;
                while (idleAt < target)
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return false;
                    Monitor.Wait(gate, left);
                }
                return true;
            }
        }

        static void StartMainThread()
        {
            if (MainThread != null) return;
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
            MainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            MainThread.Start();
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            bool worked = true; int renders = 0; var quietSince = DateTime.UtcNow;
            while (true)
            {
                Action next = null;
                lock (gate) if (queue.Count > 0) next = queue.Dequeue();
                if (next != null) { Run(next); worked = true; renders = 0; continue; }
                if (worked)
                {
                    worked = false;
                    bool changed = false;
                    if (Render != null) Run(() => changed = Render());
                    if (changed && ++renders < 20) worked = true;
                    quietSince = DateTime.UtcNow;
                    continue;
                }
                bool quiet = Volatile.Read(ref httpInFlight) <= 0
                    && (Volatile.Read(ref Context.Operations) - Volatile.Read(ref clockWaits) <= 0 || (WaitsForUser?.Invoke() ?? false));
                lock (gate)
                {
                    if (queue.Count > 0) continue;
                    if (!quiet) quietSince = DateTime.UtcNow;
                    else if (DateTime.UtcNow - quietSince >= QuietPeriod && idleAt != posted) { idleAt = posted; Monitor.PulseAll(gate); }
                    Monitor.Wait(gate, 10);
                }
            }
        }

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Crash(e); }
        }

        public static void Crash(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Report("L'application a rencontré une erreur : " + e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine("[phone] unhandled exception on the main thread: " + e);
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => PhoneOS.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });
            // Each boot has its own context, so work left pending by an app of an earlier boot is not waited for.
            public int Operations;
            public override void OperationStarted() => Interlocked.Increment(ref Operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref Operations);
            public override SynchronizationContext CreateCopy() => this;
        }

        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this, (Predicate<string>)(_ => true));
            }
            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref httpInFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref httpInFlight);
            }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        // ---------------- virtual clock ----------------
        sealed class Timer { public TimeSpan Due, Interval; public Func<bool> Callback; }
        static readonly List<Timer> timers = new List<Timer>();
        public static TimeSpan Clock { get; private set; }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            if (interval <= TimeSpan.Zero) interval = TimeSpan.FromMilliseconds(1);
            lock (timers) timers.Add(new Timer { Due = Clock + interval, Interval = interval, Callback = callback });
        }

        /// <summary>Time passes (main thread): the timers due in that span fire in order, each one's work queued before the next.</summary>
        public static void Advance(TimeSpan span) => FireTimers(Clock + span);

        static void FireTimers(TimeSpan until)
        {
            Timer next;
            lock (timers)
            {
                next = timers.Where(t => t.Due <= until).OrderBy(t => t.Due).FirstOrDefault();
                if (next != null) timers.Remove(next);
            }
            if (next == null) { Clock = until; return; }
            Clock = next.Due;
            bool again = false;
            try { again = next.Callback(); } catch (Exception e) { Crash(e); }
            if (again) { next.Due = Clock + next.Interval; lock (timers) timers.Add(next); }
            Post(() => FireTimers(until));
        }

        /// <summary>Whether the phone has a network connection (the browser and the app's HTTP requests fail without one).</summary>
        public static bool Online { get; set; } = true;
        /// <summary>A slow network: each page the browser loads takes this long on the virtual clock (zero: at once).</summary>
        public static TimeSpan NetworkDelay { get; set; }

        /// <summary>The phone's network for every HTTP request of the app (HttpClient, HttpWebRequest): offline, requests go
        /// through a port of this machine that refuses connections, and fail as on a phone without network.</summary>
        sealed class PhoneNetwork : System.Net.IWebProxy
        {
            readonly System.Net.Sockets.Socket refusing = new System.Net.Sockets.Socket(System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            public PhoneNetwork() => refusing.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0));
            public System.Net.ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) => new Uri("http://" + refusing.LocalEndPoint);
            public bool IsBypassed(Uri host) => Online;
        }
        static readonly PhoneNetwork Network = new PhoneNetwork();
        static int clockWaits;

        /// <summary>Completes when the virtual clock has advanced by span; work awaiting it does not keep the phone busy.</summary>
        public static System.Threading.Tasks.Task Delay(TimeSpan span)
        {
            var done = new System.Threading.Tasks.TaskCompletionSource<bool>();
            Interlocked.Increment(ref clockWaits);
            StartTimer(span, () => { Interlocked.Decrement(ref clockWaits); done.SetResult(true); return false; });
            return done.Task;
        }

        // ---------------- what the phone reports on screen ----------------
        static readonly List<string> reports = new List<string>();
        public static void Report(string text) { lock (reports) reports.Add(text); }
        public static List<string> TakeReports() { lock (reports) { var r = reports.ToList(); reports.Clear(); return r; } }

        // ---------------- the installed app ----------------
        public static Assembly App { get; private set; }
        public static string PackageName { get; private set; }
        public static string VersionName { get; private set; }
        public static string AppLabel { get; private set; }
        public static readonly HashSet<string> DeclaredPermissions = new HashSet<string>();
        /// <summary>Installed packages (package name -> version); the app itself, the Play Store and a browser to start with.</summary>
        public static readonly Dictionary<string, string> InstalledPackages = new Dictionary<string, string>();
        static Dictionary<int, string> resourceNames;

        /// <summary>The phone's language and region (a French phone), the main thread's culture.</summary>
        public static System.Globalization.CultureInfo Locale { get; private set; }

        /// <summary>Turns the phone on with one app installed (the assembly holding its activities, manifest and resources).</summary>
        public static void Boot(Assembly app)
        {
            StartMainThread();
            Invoke(() =>
            {
                SynchronizationContext.SetSynchronizationContext(Context = new MainThreadContext());
                Locale = new System.Globalization.CultureInfo("fr-FR");
                System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.CurrentUICulture = Locale;
                lock (gate) queue.Clear();
                lock (timers) timers.Clear();
                lock (reports) reports.Clear();
                Clock = TimeSpan.Zero; Online = true; NetworkDelay = TimeSpan.Zero; clockWaits = 0;
                System.Net.Http.HttpClient.DefaultProxy = System.Net.WebRequest.DefaultWebProxy = Network;
                Android.Webkit.CookieManager.Instance.RemoveAllCookies();
                App = app; resourceNames = null;
                CurrentActivity = null; PermissionRequest = null;
                Granted.Clear(); DeclaredPermissions.Clear(); InstalledPackages.Clear();
                NotificationManager.Instance.Reset();
                Xamarin.Forms.Platform.Android.Platform.Reset();
                Firebase.Messaging.FirebaseMessaging.Instance.Topics.Clear();
                Android.Appwidget.AppWidgetManager.Instance.Reset();
                var manifest = XDocument.Load(OpenResource("AndroidManifest.xml")).Root;
                PackageName = (string)manifest.Attribute("package");
                VersionName = (string)manifest.Attribute(AndroidNs + "versionName");
                AppLabel = (string)manifest.Element("application")?.Attribute(AndroidNs + "label") ?? PackageName;
                foreach (var p in manifest.Elements("uses-permission")) DeclaredPermissions.Add((string)p.Attribute(AndroidNs + "name"));
                InstalledPackages[PackageName] = VersionName;
                InstalledPackages["com.android.vending"] = "38.0";
                InstalledPackages["com.android.chrome"] = "120.0";
                LoadState();
                return 0;
            });
        }

        // What outlives a restart of the phone: granted permissions, installed packages, notification channels and
        // Firebase topic subscriptions (kept by Firebase), in <data folder>/.phone/state.json.
        sealed class State
        {
            public List<string> Granted { get; set; } = new List<string>();
            public Dictionary<string, string> Packages { get; set; } = new Dictionary<string, string>();
            public List<string> Channels { get; set; } = new List<string>();
            public List<string> Topics { get; set; } = new List<string>();
        }

        static string StateFile => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ".phone", "state.json");

        static void LoadState()
        {
            if (!System.IO.File.Exists(StateFile)) return;
            var state = System.Text.Json.JsonSerializer.Deserialize<State>(System.IO.File.ReadAllText(StateFile));
            Granted.UnionWith(state.Granted);
            foreach (var p in state.Packages) InstalledPackages.TryAdd(p.Key, p.Value);
            foreach (var c in state.Channels) NotificationManager.Instance.Channels[c] = new NotificationChannel(c, c, NotificationImportance.Default);
            Firebase.Messaging.FirebaseMessaging.Instance.Topics.UnionWith(state.Topics);
        }

        /// <summary>Keeps the phone's state for its next start (main thread).</summary>
        public static void SaveState()
        {
            var state = new State
            {
                Granted = Granted.ToList(), Packages = InstalledPackages.Where(p => p.Key != PackageName).ToDictionary(p => p.Key, p => p.Value),
                Channels = NotificationManager.Instance.Channels.Keys.ToList(), Topics = Firebase.Messaging.FirebaseMessaging.Instance.Topics.ToList(),
            };
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(StateFile));
            System.IO.File.WriteAllText(StateFile, System.Text.Json.JsonSerializer.Serialize(state));
        }

        /// <summary>A file packaged with the app (manifest, res/layout/x.xml, res/xml/x.xml).</summary>
        public static System.IO.Stream OpenResource(string name)
            => App.GetManifestResourceStream(name) ?? throw new InvalidOperationException("resource missing from the app: " + name);

        /// <summary>The name of a resource id of the app (Resource.Layout/Id/Drawable...).</summary>
        public static string ResourceName(int id)
        {
            if (resourceNames == null)
            {
                resourceNames = new Dictionary<int, string>();
                foreach (var type in App.GetTypes().Where(t => t.DeclaringType?.Name == "Resource"))
                    foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        resourceNames.TryAdd((int)f.GetValue(null), f.Name);
            }
            return resourceNames.TryGetValue(id, out var name) ? name : "0x" + id.ToString("x8");
        }

        public static IEnumerable<Type> AppTypes<T>() => App.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract);

        // ---------------- activities, broadcasts, services ----------------
        public static Activity CurrentActivity { get; private set; }

        public static Type LauncherActivity => AppTypes<Activity>().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        public static Intent LauncherIntent()
        {
            var intent = new Intent(Intent.ActionMain) { ComponentType = LauncherActivity, Package = PackageName };
            intent.AddCategory(Intent.CategoryLauncher);
            return intent;
        }

        /// <summary>Android's activity start: the app's own activity (a new instance with that intent), a link the app
        /// handles (its intent filter), the Play Store, another installed app, or the browser.</summary>
        public static void StartActivity(Intent intent)
        {
            var data = intent.Data?.ToString();
            if (intent.ComponentType != null) { Launch(intent.ComponentType, intent); return; }
            if (intent.Action == Intent.ActionView && data != null)
            {
                var uri = new Uri(data);
                if (uri.Scheme == "market") { Report("Play Store ouvert : " + data); return; }
                var handler = AppTypes<Activity>().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Matches(intent.Action, uri)));
                if (handler != null) { Launch(handler, intent); return; }
                if (uri.Scheme == "http" || uri.Scheme == "https") { Report("Navigateur ouvert : " + data); return; }
            }
            if (intent.Package != null && intent.Package != PackageName && InstalledPackages.ContainsKey(intent.Package))
            {
                Report("Application lancée : " + intent.Package + string.Concat(intent.ExtrasText.Select(e => " " + e)));
                return;
            }
            if (intent.Package == PackageName) { Launch(LauncherActivity, intent); return; }
            Report("Aucune application ne peut ouvrir : " + (data ?? intent.Action));
        }

        static void Launch(Type activityType, Intent intent)
        {
            var old = CurrentActivity;
            CurrentActivity = null;
            old?.Finish();
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.Intent = intent;
            CurrentActivity = activity;
            try { activity.PerformCreate(); }
            catch (Exception e)
            {
                // The app crashed while starting: Android closes it.
                CurrentActivity = null;
                Crash(e);
            }
        }

        /// <summary>The app's task was left (back on its first screen): the home screen shows.</summary>
        internal static void ActivityFinished(Activity activity)
        {
            if (CurrentActivity == activity) CurrentActivity = null;
        }

        public static void SendBroadcast(Intent intent)
        {
            var receivers = intent.ComponentType != null ? new[] { intent.ComponentType }
                : AppTypes<BroadcastReceiver>().Where(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
            foreach (var type in receivers)
                ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Android.App.Application.Context, intent);
        }

        public static T CreateService<T>(Type type) where T : Service => (T)Activator.CreateInstance(type);

        // ---------------- permissions ----------------
        public static readonly HashSet<string> Granted = new HashSet<string>();
        public static (Activity Activity, string[] Permissions, int Code)? PermissionRequest { get; private set; }

        public static string FullPermissionName(string name) => name.Contains('.') ? name : "android.permission." + name.ToUpperInvariant();

        public static Permission CheckPermission(string permission)
            => DeclaredPermissions.Contains(permission) && (!Dangerous.Contains(permission) || Granted.Contains(permission)) ? Permission.Granted : Permission.Denied;

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            if (permissions.All(p => CheckPermission(p) == Permission.Granted || !DeclaredPermissions.Contains(p)))
            {
                // Nothing to ask (already granted, or not declared in the manifest: refused without a dialog).
                Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(CheckPermission).ToArray()));
                return;
            }
            PermissionRequest = (activity, permissions, requestCode);
            Report("Permission demandée : " + string.Join(", ", permissions));
        }

        /// <summary>The user grants a permission (or, with null, refuses the open request).</summary>
        public static void AnswerPermission(string permission)
        {
            if (permission != null) Granted.Add(FullPermissionName(permission));
            if (PermissionRequest is { } request && (permission == null || request.Permissions.Contains(FullPermissionName(permission))))
            {
                PermissionRequest = null;
                request.Activity.OnRequestPermissionsResult(request.Code, request.Permissions, request.Permissions.Select(CheckPermission).ToArray());
            }
        }
    }
}
