// Stand-in for Android.Views, Android.Graphics(.Drawables), Android.Widget (RemoteViews recording every call,
// RemoteViewsService), Android.Appwidget (the home screen's widget host: AppWidgetManager applies RemoteViews to
// views inflated from the app's layouts, binds list adapters to their RemoteViewsService, sends click intents) and
// Google.Android.Material.BottomNavigation.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        /// <summary>
        /// Ignored in this stub, whereas Android sets the drawable as the view's background.
        /// </summary>
        public void SetBackground(Drawable background) { }

        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r - l != Width || b - t != Height;
            Left = l; Top = t; Width = r - l; Height = b - t;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int l, int t, int r, int b) { }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        /// <summary>
        /// No parent is recorded and the same view may be added twice here, unlike Android, which
        /// throws when the child already has a parent.
        /// </summary>
        public void AddView(View child) => children.Add(child);
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public Color(int r, int g, int b, int a) { argb = (a << 24) | (r << 16) | (g << 8) | b; }
        public static explicit operator int(Color color) => color.argb;

        /// <summary>
        /// Only hex text is read here, with or without the #, and bad text throws FormatException,
        /// whereas Android's ParseColor also takes color names such as red and throws
        /// IllegalArgumentException on unknown text.
        /// </summary>
        public static Color ParseColor(string text)
        {
            var hex = text.TrimStart('#');
            if (hex.Length == 6) hex = "FF" + hex;
            return new Color(int.Parse(hex, NumberStyles.HexNumber));
        }

        public override string ToString() => "#" + ((uint)argb).ToString("X8");
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
        /// <summary>
        /// Ignored in this stub, whereas Android's Paint uses the style to choose between fill and
        /// stroke when drawing.
        /// </summary>
        public void SetStyle(Style style) { }

        public sealed class Style : Java.Lang.Object
        {
            public static readonly Style Fill = new Style();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual int Alpha { get; set; } = 255;
    }

    public class ShapeDrawable : Drawable
    {
        public Paint Paint { get; } = new Paint();
    }

    public class LayerDrawable : Drawable
    {
        /// <summary>
        /// The layers are dropped and SetLayerInset does nothing here, unlike Android's
        /// LayerDrawable, which draws the given drawables stacked in array order, each inset as
        /// set.
        /// </summary>
        public LayerDrawable(Drawable[] layers) { }
        public void SetLayerInset(int index, int l, int t, int r, int b) { }
    }
}

namespace Android.Widget
{
    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }
    public class RelativeLayout : ViewGroup { public RelativeLayout(Context context) : base(context) { } }

    /// <summary>Views described for another process: every call is recorded, the widget host applies them.</summary>
    public class RemoteViews : Java.Lang.Object
    {
        /// <summary>
        /// The package name is ignored here, whereas Android uses it to find the app whose layout
        /// is inflated.
        /// </summary>
        public RemoteViews(string packageName, int layoutId) { LayoutId = layoutId; }
        public int LayoutId { get; }
        public List<(int ViewId, string Method, object Value)> Actions { get; } = new List<(int, string, object)>();

        void Add(int viewId, string method, object value) => Actions.Add((viewId, method, value));
        public void SetViewVisibility(int viewId, ViewStates visibility) => Add(viewId, "setVisibility", visibility);
        public void SetTextViewText(int viewId, string text) => Add(viewId, "setText", text);
        public void SetTextColor(int viewId, Color color) => Add(viewId, "setTextColor", color.ToString());
        public void SetInt(int viewId, string methodName, int value) => Add(viewId, methodName, methodName.Contains("Color") ? new Color(value).ToString() : value.ToString());
        public void SetImageViewResource(int viewId, int srcId) => Add(viewId, "setImageResource", srcId);
        public void SetOnClickPendingIntent(int viewId, PendingIntent pendingIntent) => Add(viewId, "setOnClickPendingIntent", pendingIntent);
        public void SetRemoteAdapter(int viewId, Intent intent) => Add(viewId, "setRemoteAdapter", intent);
    }

    public abstract class RemoteViewsService : Service
    {
        public abstract IRemoteViewsFactory OnGetViewFactory(Intent intent);

        /// <summary>
        /// Only four members here, whereas Android's factory interface also has OnDestroy,
        /// LoadingView, ViewTypeCount, GetItemId and HasStableIds.
        /// </summary>
        public interface IRemoteViewsFactory
        {
            int Count { get; }
            RemoteViews GetViewAt(int position);
            void OnCreate();
            void OnDataSetChanged();
        }
    }
}

namespace Android.Appwidget
{
    /// <summary>A view of a widget on the home screen, inflated from a layout of the app, with what RemoteViews set on it.</summary>
    public class HostView
    {
        public string Id, Text, Image, Error;
        public ViewStates Visibility;
        public PendingIntent Click;
        public readonly Dictionary<string, string> Properties = new Dictionary<string, string>();
        public readonly List<HostView> Children = new List<HostView>();
        public List<HostView> Rows;
        public int LayoutId;

        public static HostView Inflate(int layoutId)
        {
            var root = Inflate(XDocument.Load(PhoneOS.OpenResource("layout/" + PhoneOS.ResourceName(layoutId) + ".xml")).Root);
            root.LayoutId = layoutId;
            return root;
        }

        static HostView Inflate(XElement element)
        {
            string Attr(string name) => (string)element.Attribute(PhoneOS.AndroidNs + name);
            var view = new HostView
            {
                Id = Attr("id")?.Split('/').Last(),
                Text = Attr("text"),
                Image = Attr("src")?.Split('/').Last(),
                Visibility = Attr("visibility") == "gone" ? ViewStates.Gone : Attr("visibility") == "invisible" ? ViewStates.Invisible : ViewStates.Visible,
            };
            view.Children.AddRange(element.Elements().Select(Inflate));
            return view;
        }

        public IEnumerable<HostView> All() => new[] { this }.Concat(Children.SelectMany(c => c.All()));
        public HostView Find(string id) => All().FirstOrDefault(v => v.Id == id);

        public void Apply(RemoteViews views)
        {
            foreach (var (viewId, method, value) in views.Actions)
            {
                var view = Find(PhoneOS.ResourceName(viewId));
                if (view == null) { Error = "vue absente du layout : " + PhoneOS.ResourceName(viewId); continue; }
                switch (method)
                {
                    case "setVisibility": view.Visibility = (ViewStates)value; break;
                    case "setText": view.Text = (string)value; break;
                    case "setImageResource": view.Image = PhoneOS.ResourceName((int)value); break;
                    case "setOnClickPendingIntent": view.Click = (PendingIntent)value; break;
                    case "setRemoteAdapter": view.Bind((Intent)value); break;
                    default: view.Properties[method] = (string)value; break;
                }
            }
        }

        /// <summary>Binds a collection view to the app's RemoteViewsService and asks its factory for the rows.</summary>
        void Bind(Intent intent)
        {
            try
            {
                var service = PhoneOS.CreateService<RemoteViewsService>(intent.ComponentType);
                var factory = service.OnGetViewFactory(intent);
                factory.OnCreate();
                factory.OnDataSetChanged();
                Rows = new List<HostView>();
                for (int i = 0; i < factory.Count; i++)
                {
                    var rowViews = factory.GetViewAt(i);
                    var row = Inflate(rowViews.LayoutId);
                    row.Apply(rowViews);
                    Rows.Add(row);
                }
                Error = null;
            }
            catch (Exception e)
            {
                Rows = null;
                Error = "liste : " + (e.InnerException ?? e).GetType().Name + ": " + (e.InnerException ?? e).Message;
            }
        }

        public string Print(string indent = "")
        {
            var text = new StringBuilder();
            if (Visibility != ViewStates.Visible) return "";
            var what = new List<string>();
            if (Text != null) what.Add(Text);
            if (Image != null) what.Add("[image " + Image + "]");
            what.AddRange(Properties.Select(p => "{" + p.Key + " " + p.Value + "}"));
            if (Click != null) what.Add("(tap)");
            if (Rows != null) what.Add(Rows.Count + " ligne(s)");
            if (Error != null) what.Add("(erreur " + Error + ")");
            bool line = Id != null || what.Count > 0;
            if (line) text.AppendLine(indent + (Id != null ? Id + ": " : "") + string.Join(" ", what));
            var inner = line ? indent + "  " : indent;
            foreach (var row in Rows ?? new List<HostView>())
                text.AppendLine(inner + "- " + string.Join(" | ", row.All().Where(v => v.Visible(row)).Select(v => v.Text ?? (v.Image != null ? "[" + v.Image + "]" : null)).Where(s => s != null)));
            foreach (var child in Children) text.Append(child.Print(inner));
            return text.ToString();
        }

        bool Visible(HostView root)
        {
            if (Visibility != ViewStates.Visible) return false;
            var parent = root.All().FirstOrDefault(v => v.Children.Contains(this));
            return parent == null || parent.Visible(root);
        }
    }

    public class AppWidgetManager : Java.Lang.Object
    {
        public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
        public const string ExtraAppwidgetIds = "appWidgetIds";
        public static readonly AppWidgetManager Instance = new AppWidgetManager();
        /// <summary>Widgets on the home screen: id -> (provider class, its views).</summary>
        public readonly Dictionary<int, (Type Provider, HostView View)> Widgets = new Dictionary<int, (Type, HostView)>();

        internal void Reset() => Widgets.Clear();

        public static AppWidgetManager GetInstance(Context context) => Instance;

        /// <summary>The user puts a widget of that provider on the home screen (once); returns its id.</summary>
        public int Place(Type provider)
        {
            foreach (var w in Widgets) if (w.Value.Provider == provider) return w.Key;
            int id = Widgets.Count + 1;
            Widgets[id] = (provider, null);
            return id;
        }

        public int[] GetAppWidgetIds(ComponentName provider) => Widgets.Where(w => w.Value.Provider.FullName == provider.ClassName).Select(w => w.Key).ToArray();

        public void UpdateAppWidget(ComponentName provider, RemoteViews views)
        {
            foreach (var id in GetAppWidgetIds(provider)) UpdateAppWidget(id, views);
        }

        /// <summary>A full update: the views given are the widget's whole description, kept by the host, so inflated anew.</summary>
        public void UpdateAppWidget(int appWidgetId, RemoteViews views)
        {
            if (!Widgets.TryGetValue(appWidgetId, out var widget)) return;
            var view = HostView.Inflate(views.LayoutId);
            view.Apply(views);
            Widgets[appWidgetId] = (widget.Provider, view);
        }

        /// <summary>An incremental update: the actions are applied onto the views shown.</summary>
        public void PartiallyUpdateAppWidget(int appWidgetId, RemoteViews views)
        {
            if (Widgets.TryGetValue(appWidgetId, out var widget) && widget.View != null) widget.View.Apply(views);
        }
    }

    public abstract class AppWidgetProvider : BroadcastReceiver
    {
        /// <summary>
        /// Only the update broadcast is handled here, whereas Android's AppWidgetProvider also
        /// passes the deleted, enabled, disabled, options-changed and restored broadcasts to their
        /// own callbacks.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == AppWidgetManager.ActionAppwidgetUpdate)
            {
                var ids = intent.GetIntArrayExtra(AppWidgetManager.ExtraAppwidgetIds);
                if (ids != null && ids.Length > 0) OnUpdate(context, AppWidgetManager.GetInstance(context), ids);
            }
        }

        public virtual void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds) { }
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : FrameLayout
    {
        public BottomNavigationView(Context context) : base(context) { }
    }
}
