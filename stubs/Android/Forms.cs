// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init (platform services on the phone's main thread and virtual
// clock, renderers from [assembly: ExportRenderer], system resources), FormsAppCompatActivity, alerts (MessagingCenter
// "Xamarin.SendAlert") kept until the user answers, and the layout pass that enables pages, sends Appearing /
// Disappearing and creates the renderers of the elements on screen.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AContext = Android.Content.Context;
using AIntent = Android.Content.Intent;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        static bool alertsSubscribed;
        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static AContext Context => (AContext)PhoneOS.CurrentActivity ?? global::Android.App.Application.Context;

        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        public static void Init(AContext activity, Bundle bundle)
        {
            // The idiom is always Phone in this stub. Xamarin.Forms picks Tablet on large screens.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new PhonePlatformServices();
            Device.Info = new PhoneDeviceInfo();
            DependencyService.Register<PhoneResourcesProvider>();
            Registrar.Registered.Register(typeof(WebView), typeof(WebViewRenderer));
            Registrar.Registered.Register(typeof(TabbedPage), typeof(Platform.Android.AppCompat.TabbedPageRenderer));
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            if (!alertsSubscribed)
            {
                alertsSubscribed = true;
                MessagingCenter.Subscribe<Page, AlertArguments>(Platform.Android.Platform.AlertSubscriber, Page.AlertSignalName, (page, args) => Platform.Android.Platform.Alerts.Add(args));
            }
            PhoneOS.Render = Platform.Android.Platform.Render;
            PhoneOS.WaitsForUser = () => Platform.Android.Platform.Alerts.Count > 0;
        }

        sealed class PhoneDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// This stub fixes the screen at 1080 x 2160 pixels with a scale of 2.75 (2160 / 2.75 =
            /// 785.5), while Xamarin.Forms reads the device's display.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 2160);
            public override Size ScaledScreenSize => new Size(392.7, 785.5);
            public override double ScalingFactor => 2.75;
        }

        sealed class PhoneResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// An empty dictionary in this stub. On Android, Xamarin.Forms fills the system
            /// resources with the Device.Styles text styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        sealed class PhoneTicker : Ticker
        {
            bool enabled;
            protected override void EnableTimer() { enabled = true; PhoneOS.Post(Tick); }
            protected override void DisableTimer() => enabled = false;
            // Animations run to their end at once: the phone has no frames to show.
            void Tick() { if (!enabled) return; SendSignals(10000); if (enabled) PhoneOS.Post(Tick); }
        }

        /// <summary>The app's private cache (image cache of UriImageSource), in the system's temporary folder.</summary>
        sealed class IsolatedStorage : IIsolatedStorageFile
        {
            static readonly string root = Path.Combine(Path.GetTempPath(), "zendarix-phone-cache");
            static string Full(string path) => Path.Combine(root, path);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(root);
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }

        sealed class PhonePlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !PhoneOS.IsMainThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Always Light in this stub, while Xamarin.Forms reports the system's dark or light
            /// setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => PhoneOS.Post(action);
            public Ticker CreateTicker() => new PhoneTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();
            /// <summary>
            /// Only reports the address in this stub, while Xamarin.Forms starts an activity to
            /// open it.
            /// </summary>
            public void OpenUriAction(Uri uri) => PhoneOS.Report("Navigateur ouvert : " + uri);
            public void StartTimer(TimeSpan interval, Func<bool> callback) => PhoneOS.StartTimer(interval, callback);
            public void QuitApplication() => PhoneOS.CurrentActivity?.Finish();
            /// <summary>
            /// Every view gets a fixed 100 x 40 size in this stub. Xamarin.Forms measures the
            /// native view within the given constraints.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
                NamedSize.Body => 16, NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12,
                _ => 14,
            };
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        /// <summary>
        /// The old element is dropped in this stub, while Xamarin.Forms' arguments also expose it
        /// as OldElement.
        /// </summary>
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { NewElement = newElement; }
        public TElement NewElement { get; }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
            => self.IsDefault ? new global::Android.Graphics.Color(0, 0, 0, 255)
               : new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
    }

    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(AContext context) : base(context) { }
        public TElement Element { get; private set; }
        public bool IsDisposed { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public global::Android.Views.View View => this;
        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        public override void Dispose()
        {
            IsDisposed = true;
            if (Element != null) Element.PropertyChanged -= OnElementPropertyChanged;
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(AContext context) : base(context) { }
        public TNativeView Control { get; private set; }
        protected void SetNativeControl(TNativeView control) { Control = control; AddView(control); }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;
        bool started;
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            CheckForAppLink(Intent);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started) { started = true; application?.SendStart(); }
        }

        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
        }

        protected override void OnDestroy()
        {
            Platform.Alerts.Clear();
            base.OnDestroy();
        }

        void CheckForAppLink(AIntent intent)
        {
            if (intent?.Action == AIntent.ActionView && !string.IsNullOrWhiteSpace(intent.DataString))
                application?.SendOnAppLinkRequestReceived(new Uri(intent.DataString));
        }
    }

    /// <summary>What the phone shows of the Forms app: open alerts, the pages on screen and their renderers.</summary>
    public static class Platform
    {
        internal static readonly object AlertSubscriber = new object();
        /// <summary>Open alerts, oldest first (the newest is on top).</summary>
        public static readonly List<AlertArguments> Alerts = new List<AlertArguments>();
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        static readonly List<IVisualElementRenderer> live = new List<IVisualElementRenderer>();
        static List<Page> shown = new List<Page>();

        internal static void Reset()
        {
            Alerts.Clear();
            foreach (var renderer in live) renderer.Dispose();
            live.Clear();
            shown = new List<Page>();
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element) => renderers.TryGetValue(element, out var r) ? r : null;

        /// <summary>Answers the top alert: true for its accept button, false for its cancel button.</summary>
        public static void AnswerAlert(bool accept)
        {
            var alert = Alerts[Alerts.Count - 1];
            Alerts.RemoveAt(Alerts.Count - 1);
            alert.SetResult(accept);
        }

        /// <summary>The pages on screen, outermost first: flyout page, its detail (and its flyout when presented),
        /// navigation page and its top page, tabbed page and its current tab, modal pages.</summary>
        public static List<Page> ShownPages()
        {
            var pages = new List<Page>();
            void Add(Page page)
            {
                if (page == null) return;
                pages.Add(page);
                switch (page)
                {
                    case FlyoutPage flyout:
                        Add(flyout.Detail);
                        if (flyout.IsPresented) Add(flyout.Flyout);
                        break;
                    case NavigationPage navigation: Add(navigation.CurrentPage); break;
                    case TabbedPage tabbed: Add(tabbed.CurrentPage); break;
                }
            }
            var main = Application.Current?.MainPage;
            if (main == null || PhoneOS.CurrentActivity == null) return pages;
            Add(main);
            foreach (var modal in main.Navigation.ModalStack) Add(modal);
            return pages;
        }

        /// <summary>The children of an element as the screen holds them (its logical children, else its content views).</summary>
        public static IEnumerable<Element> Children(Element element)
        {
            var seen = new HashSet<Element>();
            foreach (var child in ((IElementController)element).LogicalChildren)
                if (seen.Add(child)) yield return child;
            if (seen.Count > 0) yield break;
            foreach (var property in element.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0 || !typeof(View).IsAssignableFrom(property.PropertyType)) continue;
                if (property.Name != "Content" && property.Name != "Header" && property.Name != "InputView") continue;
                if (property.GetValue(element) is View view && seen.Add(view)) yield return view;
            }
        }

        /// <summary>Whether the element is still part of the app on screen (any page of the main page, even one not in
        /// front). Parents are not enough: a view moved into another layout can lose its parent.</summary>
        public static bool IsAttached(Element element)
        {
            var main = Application.Current?.MainPage;
            if (main == null || PhoneOS.CurrentActivity == null) return false;
            return AllPages(main).Concat(main.Navigation.ModalStack.SelectMany(AllPages)).SelectMany(Descendants).Contains(element);
        }

        /// <summary>The layout pass after the main thread's work: pages get their platform, Appearing/Disappearing are
        /// sent, elements on screen get their renderers, renderers of elements gone are disposed.</summary>
        internal static bool Render()
        {
            bool changed = false;
            var pages = ShownPages();
            foreach (var page in pages.SelectMany(AllPages))
                if (!page.IsPlatformEnabled) { page.IsPlatformEnabled = true; changed = true; }
            // As on Android, every page of a navigation stack and every tab gets its renderer when pushed or set, not when shown.
            foreach (var page in pages.SelectMany(AllPages).Distinct().Where(p => p.Parent != null || p == Application.Current?.MainPage))
                foreach (var element in Descendants(page))
                    if (element is VisualElement visual && GetRenderer(visual) == null && CreateRenderer(visual)) changed = true;
            foreach (var page in shown.Where(p => !pages.Contains(p)).Reverse().ToList()) { page.SendDisappearing(); changed = true; }
            foreach (var page in pages.Where(p => !shown.Contains(p)).ToList()) { page.SendAppearing(); changed = true; }
            shown = pages;
            foreach (var renderer in live.Where(r => !IsAttached(r.Element)).ToList())
            {
                live.Remove(renderer);
                renderers.Remove(renderer.Element);
                renderer.Dispose();
            }
            return changed;
        }

        static IEnumerable<Page> AllPages(Page page)
        {
            yield return page;
            var children = page switch
            {
                FlyoutPage f => new[] { f.Flyout, f.Detail },
                NavigationPage n => n.Navigation.NavigationStack.ToArray(),
                MultiPage<Page> m => m.Children.ToArray(),
                _ => new Page[0],
            };
            foreach (var child in children.Where(c => c != null))
                foreach (var p in AllPages(child)) yield return p;
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            yield return element;
            if (element is Page && !(element is ContentPage)) yield break; // child pages are rendered when shown
            foreach (var child in Children(element))
                foreach (var d in Descendants(child)) yield return d;
        }

        static bool CreateRenderer(VisualElement element)
        {
            var type = Registrar.Registered.GetHandlerType(element.GetType());
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type)) return false;
            var context = (AContext)PhoneOS.CurrentActivity;
            var renderer = (IVisualElementRenderer)(type.GetConstructor(new[] { typeof(AContext) }) != null
                ? Activator.CreateInstance(type, context) : Activator.CreateInstance(type));
            renderers.AddOrUpdate(element, renderer);
            live.Add(renderer);
            renderer.SetElement(element);
            renderer.View.Layout(0, 0, 1080, 2088);
            return true;
        }
    }
}
