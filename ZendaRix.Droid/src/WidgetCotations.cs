/*
 * Home-screen widget that shows price quotations for the logged-in user. OnUpdate runs when the
 * system sends an update or the refresh icon is tapped. It builds one shared RemoteViews through
 * BuildRemoteViews, which reads the widget configs, sets the header state and colour, fetches or
 * reloads the quotation JSON and wires the taps. It then gives every widget id its own list
 * adapter, fed with that JSON through WidgetCotationsService. Fresh data is cached in
 * WIDGET_FILE_COTATION so an offline pass can reuse it, and a header tap comes back through
 * OnReceive to open the app on the quotations page.
 */
using Android.Widget;
using System;
using Android.App;
using Android.Content;
using Android.Appwidget;
using Android.Net;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using Android.Runtime;
using Android.Content.PM;
using ZendaRix.Object.Json;
using Xamarin.Essentials;
using System.Globalization;
using Android.Views;
using ZendaRix.Droid.Widgets.Cotations;

namespace ZendaRix.Droid
{
    /// <summary>
    /// Registered for the standard widget update broadcast; the provider settings come from the
    /// appwidgetprovider_cotations XML resource.
    /// </summary>
    [BroadcastReceiver(Label = "Cotations", Enabled = false, Exported = true)]
    [IntentFilter(new string[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/appwidgetprovider_cotations")]
    public class WidgetCotations : AppWidgetProvider
    {
        // Custom action put on the header tap intent and matched again in OnReceive, so both sides
        // must use this same string.
        private static String AnnouncementClick = "AnnouncementClickTagCotations";

        // Returns at once without internet access, so the widget keeps its previous content. The
        // shared view goes to every instance of this provider first; each id then gets a partial
        // update that only attaches its list adapter and keeps the header set by the full update.
        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            bool devicetNetworkAccess = Connectivity.NetworkAccess == NetworkAccess.Internet;
            if (!devicetNetworkAccess)
                return;

            ComponentName thisWidget = new ComponentName(context, Java.Lang.Class.FromType(typeof(WidgetCotations)).Name);
            Tuple<RemoteViews, String> tupleWidgetViews = BuildRemoteViews(context, appWidgetIds);
            appWidgetManager.UpdateAppWidget(thisWidget, tupleWidgetViews.Item1);
            int lengthAppWidgetIds = appWidgetIds.Length;
            var datas = tupleWidgetViews.Item2;
            for (var appWidgetIdIndex = 0; appWidgetIdIndex < lengthAppWidgetIds; appWidgetIdIndex++)
            {
                RemoteViews updateViews = updateWidgetListView(context, appWidgetIds[appWidgetIdIndex], datas);
                appWidgetManager.PartiallyUpdateAppWidget(appWidgetIds[appWidgetIdIndex], updateViews);
            }
        }

        // Returns the filled layout together with the quotation JSON that the list adapters will
        // receive. The layout is pushed once with the error text shown and the header hidden
        // before any data is loaded, and SetTextViewText switches both back afterwards.
        private Tuple<RemoteViews, String> BuildRemoteViews(Context context, Int32[] appWidgetIds)
        {
            var configs = WidgetHelper.GetConfigs();

            // Get the layout for the App Widget and attach an on-click listener
            RemoteViews widgetView = new RemoteViews(context.PackageName, Resource.Layout.widget_cotations);
            ComponentName thisWidget = new ComponentName(context, Java.Lang.Class.FromType(typeof(WidgetCotations)).Name);

            widgetView.SetViewVisibility(Resource.Id.tv_error, ViewStates.Visible);
            widgetView.SetViewVisibility(Resource.Id.ll_headerSale, ViewStates.Gone);


            // The config holds an RGB hex string, and the FF prefix makes it an opaque ARGB value:
            // "336699" becomes FF336699, which parses to a negative int, the form Android colour
            // ints take. A missing key or non-hex text throws here.
            widgetView.SetInt(Resource.Id.ll_InfoWidget, "setBackgroundColor", int.Parse("FF" + configs["WidgetColorBandeauHaut"], NumberStyles.HexNumber));
            AppWidgetManager.GetInstance(context).UpdateAppWidget(thisWidget, widgetView);
            
            #region Annonces
            var dataCotation = SetTextViewText(widgetView, configs);
            #endregion

            #region RegisterClicks
            RegisterClicks(context, appWidgetIds, widgetView);
            #endregion

            return Tuple.Create(widgetView, dataCotation);
        }

        // Builds a fresh partial view for one widget id whose only change is the remote adapter on
        // sv_cotations; the id and the JSON reach WidgetCotationsService as intent extras.
        private RemoteViews updateWidgetListView(Context context, int appWidgetId, String dataCotation)
        {
            RemoteViews rvwidget = new RemoteViews(context.PackageName, Resource.Layout.widget_cotations);
            String packageName = context.PackageName;

            var serviceIntent = new Intent(context, typeof(WidgetCotationsService));
            serviceIntent.SetPackage(packageName);
            serviceIntent.PutExtra("appWidgetId", appWidgetId);
            serviceIntent.PutExtra("dataCotation", dataCotation);

            // Android treats intents that differ only in extras as equal, so the intent's own URI
            // is set as its data to make each widget id's intent distinct and keep the system from
            // sharing one adapter between them.
            serviceIntent.SetData(Android.Net.Uri.Parse(serviceIntent.ToUri(IntentUriType.AndroidAppScheme)));

            rvwidget.SetRemoteAdapter(Resource.Id.sv_cotations, serviceIntent);

            return rvwidget;
        }

        // Without a stored user it shows the not-connected message and returns an empty JSON
        // array. Online it queries the API with the user's ID and caches the label and data
        // together; offline it falls back to that cache.
        private String SetTextViewText(RemoteViews widgetView, Dictionary<String, String> configs)
        {
            String json = FileManager.ReadStringWithFileName(ZendaRix.Object.File.FileList.StayConnectedAppli);

            UserObject user;
            if (json != null)
            {
                user = JsonConvert.DeserializeObject<UserObject>(json);
                widgetView.SetViewVisibility(Resource.Id.sv_cotations, ViewStates.Visible);
                widgetView.SetViewVisibility(Resource.Id.tv_notconnected, ViewStates.Gone);
            }
            else
            {
                widgetView.SetViewVisibility(Resource.Id.tv_error, ViewStates.Gone);
                widgetView.SetViewVisibility(Resource.Id.ll_headerSale, ViewStates.Visible);
                widgetView.SetViewVisibility(Resource.Id.sv_cotations, ViewStates.Gone);
                widgetView.SetViewVisibility(Resource.Id.tv_notconnected, ViewStates.Visible);
                return "[]";
            }

            String dateLastRefresh = string.Empty;
            String dataCotation = string.Empty;
            NetworkAccess networkAccess = Connectivity.NetworkAccess;
            bool deviceNetworkAccess = networkAccess == NetworkAccess.Internet;

            if (deviceNetworkAccess)
            {
                var entityFilter = "Marches";
                var queryType = "cotations";
                var idFilter = string.Empty;
                if (user != null)
                {
                    idFilter = user.ID;
                }
                dataCotation = WidgetHelper.GetQueryDS(configs["UrlApiQueryDS"], configs["CustomerName"], configs["ClePrivee"], entityFilter, queryType, idFilter, configs["CotationsQueryParams"]);
                dateLastRefresh = "MAJ: " + DateTime.Now.ToString("dd/MM HH:mm");

                // Label and data are stored as one serialized Tuple so the offline branch below
                // restores both together.
                FileManager.WriteStringWithFileName(ZendaRix.Object.File.FileList.WIDGET_FILE_COTATION, JsonConvert.SerializeObject(Tuple.Create(dateLastRefresh, dataCotation)));
            }
            else
            {
                // A missing cache file, or one holding "null", leaves both values empty and leads
                // to the placeholder row below.
                if (!string.IsNullOrEmpty(FileManager.ReadStringWithFileName(ZendaRix.Object.File.FileList.WIDGET_FILE_COTATION)))
                {
                    var data = JsonConvert.DeserializeObject<Tuple<String, String>>(FileManager.ReadStringWithFileName(ZendaRix.Object.File.FileList.WIDGET_FILE_COTATION));
                    dateLastRefresh = data.Item1;
                    dataCotation = data.Item2;
                }
            }

            widgetView.SetTextViewText(Resource.Id.tv_MAJ, dateLastRefresh);

            // An empty result, whether from the API or from a missing cache, becomes a one-row
            // list of "?" values so the adapter still gets valid JSON, and the list itself is
            // hidden.
            if (string.IsNullOrEmpty(dataCotation))
            {
                List<CotationInfo> cotations = new List<CotationInfo>();
                cotations.Add(new CotationInfo { PRODUIT = "?", ECHEANCE = "?", PRIX = "?" });
                dataCotation = JsonConvert.SerializeObject(cotations);
                widgetView.SetViewVisibility(Resource.Id.sv_cotations, ViewStates.Gone);
            }

            // This later write replaces the text set above, so the label shows the current time
            // even when the data came from the cache.
            widgetView.SetTextViewText(Resource.Id.tv_MAJ, "MAJ: " + DateTime.Now.ToString("dd/MM HH:mm"));

            widgetView.SetViewVisibility(Resource.Id.tv_error, ViewStates.Gone);
            widgetView.SetViewVisibility(Resource.Id.ll_headerSale, ViewStates.Visible);

            return dataCotation;
        }

        // The refresh icon broadcasts the standard update action with the given ids back to this
        // provider, which runs OnUpdate again; the header sends the custom action handled in
        // OnReceive. Both pending intents use request code 0 but have different actions, so they
        // stay distinct.
        private void RegisterClicks(Context context, int[] appWidgetIds, RemoteViews widgetView)
        {
            Intent intentMaJAnnounces = new Intent(context, typeof(WidgetCotations));
            intentMaJAnnounces.SetAction(AppWidgetManager.ActionAppwidgetUpdate);
            intentMaJAnnounces.PutExtra(AppWidgetManager.ExtraAppwidgetIds, appWidgetIds);
            PendingIntent pendingIntentMaJAnnounces = PendingIntent.GetBroadcast(context, 0, intentMaJAnnounces, PendingIntentFlags.Immutable);

            widgetView.SetOnClickPendingIntent(Resource.Id.header_Cotations, GetPendingSelfIntent(context, AnnouncementClick)); 
            widgetView.SetOnClickPendingIntent(Resource.Id.img_Refresh, pendingIntentMaJAnnounces);
        }

        private PendingIntent GetPendingSelfIntent(Context context, String action)
        {
            Intent intent = new Intent(context, typeof(WidgetCotations));
            intent.SetAction(action);
            return PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.Immutable);
        }


        // The base call handles the standard widget broadcasts, including the refresh tap. A
        // header tap opens the app's launch activity with extras naming the page and its URL from
        // the configs; any failure, such as a missing launch intent, is caught and the tap does
        // nothing.
        public override void OnReceive(Context context, Intent intent)
        {
            base.OnReceive(context, intent);

            if (AnnouncementClick.Equals(intent.Action))
            {
                var manager = context.PackageManager;
                try
                {
                    string packageName = context.PackageName;
                    var launchIntent = manager.GetLaunchIntentForPackage(packageName);
                    launchIntent.PutExtra("action_page_id_notif", "OPEN_WIDGET");
                    launchIntent.PutExtra("action_page_name", "COTATIONS");
                    launchIntent.PutExtra("action_page_url", WidgetHelper.GetConfigs()["UrlCotations"]);
                    context.StartActivity(launchIntent);
                }
                catch
                {

                }

            }
        }

    }
}
