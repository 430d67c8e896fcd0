/*
 * Drives a home-screen weather widget. An AppWidgetProvider fills the main RemoteViews, and a
 * RemoteViewsService feeds its day list through ListViewMeteoAdapter. On update, the provider
 * applies the configured colours and loads the stored user's place code. It fetches the place and
 * the forecast when online, otherwise it uses the cached last result, and it fills today plus the
 * two following days. The day list travels as JSON in the service intent, which WidgetMeteoService
 * turns back into adapter rows. A click on the widget body opens the app through a self-broadcast,
 * and the refresh button re-sends the update broadcast.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Android.Appwidget;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using Newtonsoft.Json;
using static ZendaRix.Object.Json.MeteoObject;
using Android.App;
using Android;
using ZendaRix.Object.File;
using System.Linq;
using ZendaRix.Object.Json;
using System.Net.Http;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Android.Preferences;
using Android.Views;
using Android.Content.PM;
using Android.Nfc;
using Java;

namespace ZendaRix.Droid.Widgets.Meteo
{
    /// <summary>
    /// Serves one row per forecast day. The list is fixed at construction, so new data arrives only
    /// through a new factory built by WidgetMeteoService.
    /// </summary>
    public class ListViewMeteoAdapter : Java.Lang.Object, RemoteViewsService.IRemoteViewsFactory
    {
        private List<WeatherDaily> listItemList;
        private Context context;

        public ListViewMeteoAdapter(Context contextNew, List<WeatherDaily> listWeatherDaily)
        {
            context = contextNew;
            listItemList = listWeatherDaily;

         }

        public int Count
        {
            get { return listItemList.Count; }
        }

        /// <summary>
        /// Ids are positions; with HasStableIds true they hold while the list order does not
        /// change.
        /// </summary>
        public long GetItemId(int position)
        {
            return position;
        }


        /// <summary>
        /// Builds a row from the ligneWidgetMeteo layout with the day label, the rounded minimum
        /// and maximum temperatures, and a check or cross icon for CrenauxDePulverisation.
        /// </summary>
        public RemoteViews GetViewAt(int position)
        {
            var remoteView = new RemoteViews(context.PackageName, Resource.Layout.ligneWidgetMeteo);
            var item =  listItemList[position];

            // Compares calendar dates only, so the time part of item.Date has no effect. Later
            // days show the culture's abbreviated weekday and day number, with the first letter
            // raised.
            if (item.Date.Date == DateTime.Today)
                remoteView.SetTextViewText(Resource.Id.dateDayMeteo, "Aujourd'hui");
            else if (item.Date.Date == DateTime.Today.AddDays(1))
                remoteView.SetTextViewText(Resource.Id.dateDayMeteo, "Demain");
            else
                remoteView.SetTextViewText(Resource.Id.dateDayMeteo, FirstCharToUpper(item.Date.ToString("ddd dd")));


            // Math.Round rounds halves to even by default. A minimum of 2.5 and a maximum of 14.4
            // give " 2°/14°".
            remoteView.SetTextViewText(Resource.Id.temperatureLigneWidgetMeteo, string.Format(" {0}°/{1}°", Math.Round(item.TemperatureMin), Math.Round(item.TemperatureMax)));
            if(item.CrenauxDePulverisation)
                remoteView.SetImageViewResource(Resource.Id.imageCrenauxLigneWidgetMeteo, Resource.Drawable.ic_check_white_24dp);
            else
                remoteView.SetImageViewResource(Resource.Id.imageCrenauxLigneWidgetMeteo, Resource.Drawable.ic_clear_white_24dp);


            return remoteView;
        }

        /// <summary>
        /// Uppercases the first character with the current culture and keeps the rest, so "abc"
        /// gives "Abc". Null throws ArgumentNullException and an empty string throws
        /// ArgumentException.
        /// </summary>
        public static string FirstCharToUpper(string input)
        {
            if (input == null) throw new ArgumentNullException(nameof(input));
            if (input == "") throw new ArgumentException($"{nameof(input)} cannot be empty", nameof(input));
            return input.First().ToString().ToUpper() + input.Substring(1);
        }

        public RemoteViews LoadingView
        {
            get { return null;  }
        }

        /// <summary>
        /// Every row uses the same layout.
        /// </summary>
        public int ViewTypeCount
        {
            get { return 1; }
        }

        public bool HasStableIds
        {
            get { return true; }
        }

        public void OnCreate() { }

        public void OnDataSetChanged() { }
        public void OnDestroy() { }
    }

    /// <summary>
    /// Receives the standard app-widget update broadcast; the provider's layout and sizing come
    /// from the appwidgetprovider_meteo XML resource.
    /// </summary>
    [BroadcastReceiver(Label = "Météo-Ixreria", Enabled = false, Exported = true)]
    [IntentFilter(new string[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/appwidgetprovider_meteo")]
    public class WidgetMeteo : AppWidgetProvider
    {
        
        // Rebuilds the whole widget and pushes it under the provider's ComponentName. Every
        // instance of this widget therefore gets the same view, not only the instances listed in
        // appWidgetIds.
        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {

            var watchWidget = new ComponentName(context, Java.Lang.Class.FromType(typeof(WidgetMeteo)).Name);

            // Item1 is the filled root view and Item2 the day list. Item2 is empty, or holds three
            // placeholder days, when setup or lookup failed.
            var views = BuildRemoteViews(context, appWidgetIds);

            // The day list goes to WidgetMeteoService, which gives the rows of lv_meteo_days.
            var serviceIntent = new Intent(context, typeof(WidgetMeteoService));
            serviceIntent.PutExtra("dataMeteo", JsonConvert.SerializeObject(views.Item2));
            // Android compares service intents without their extras. Encoding the whole intent,
            // extras included, into its data URI keeps intents carrying different day lists
            // distinct.
            serviceIntent.SetData(Android.Net.Uri.Parse(serviceIntent.ToUri(IntentUriType.AndroidAppScheme)));
            views.Item1.SetRemoteAdapter(Resource.Id.lv_meteo_days, serviceIntent);

            appWidgetManager.UpdateAppWidget(watchWidget, views.Item1);

        }

        // Order matters here. Colours come first, then a first push of the view, then
        // SetTextViewText fills the text and sets visibility, then the click handlers are
        // attached. The same RemoteViews, with every action recorded on it, is returned for
        // OnUpdate to push again.
        private Tuple<RemoteViews, List<WeatherDaily>> BuildRemoteViews(Context context, int[] appWidgetIds)
        {
            //Chargement des configurations widgets
            var publicConfigs = WidgetHelper.GetConfigs();

            // Instantiate remote views
            RemoteViews widgetView = new RemoteViews(context.PackageName, Resource.Layout.WidgetLayoutMeteo);

            var watchWidget = new ComponentName(context, Java.Lang.Class.FromType(typeof(WidgetMeteo)).Name);

            // Starts in the normal state; SetTextViewText switches to the error panel when it has
            // nothing to show.
            widgetView.SetViewVisibility(Resource.Id.groupMeteoWidget, ViewStates.Visible);
            widgetView.SetViewVisibility(Resource.Id.error_meteo_widget_config, ViewStates.Gone);

            //Lecture des paramétres
            widgetView.SetInt(Resource.Id.text_banner_meteo, "setBackgroundColor", int.Parse("FF" + publicConfigs["WidgetColorBandeauHaut"], System.Globalization.NumberStyles.HexNumber));
            // Each config value is six hex digits, and the "FF" prefix makes it opaque. "FF" plus
            // "000000" parses as 0xFF000000, which is -16777216 as a signed int, the ARGB form
            // that setBackgroundColor takes.
            widgetView.SetInt(Resource.Id.layoutTodayMeteo, "setBackgroundColor", int.Parse("FF" + publicConfigs["WidgetColorBackgroundToday"], System.Globalization.NumberStyles.HexNumber));
            widgetView.SetInt(Resource.Id.day1_circle, "setBackgroundColor", int.Parse("FF" + publicConfigs["WidgetColorBackgroundPrev1"], System.Globalization.NumberStyles.HexNumber));
            widgetView.SetInt(Resource.Id.day2_circle, "setBackgroundColor", int.Parse("FF" + publicConfigs["WidgetColorBackgroundPrev2"], System.Globalization.NumberStyles.HexNumber));

            // Pushes the coloured layout before SetTextViewText makes its network calls; OnUpdate
            // later pushes the completed view.
            AppWidgetManager.GetInstance(context).UpdateAppWidget(watchWidget, widgetView);
            var weatherDaily = SetTextViewText(widgetView, publicConfigs);
            RegisterClicks(context, appWidgetIds, widgetView);
            return new Tuple<RemoteViews, List<WeatherDaily>>(widgetView, weatherDaily);
        }

        // Fills the main view and returns the list for the day rows. With no stored user, or
        // offline with no cache, it shows the error panel and returns an empty list. If the online
        // place lookup fails, it shows the error panel and returns three placeholder days.
        // Otherwise live or cached data fills today and the next two days, and the full
        // WeathersDaily list is returned.
        private List<WeatherDaily> SetTextViewText(RemoteViews widgetView, Dictionary<string, string> configs)
        {
            string json;
            //Recupération des préférences
            json = FileManager.ReadStringWithFileName(FileList.StayConnectedAppli);
            string lieuId = string.Empty;

            // A missing StayConnectedAppli file means no user is stored, and the place code comes
            // only from that user.
            if (json != null)
            {
                var user = JsonConvert.DeserializeObject<UserObject>(json);

                widgetView.SetViewVisibility(Resource.Id.layoutTodayMeteo, ViewStates.Visible);
                widgetView.SetViewVisibility(Resource.Id.text_setting_message, ViewStates.Gone);

                lieuId = user.Code_Insee;
            }
            else
            {
                widgetView.SetViewVisibility(Resource.Id.groupMeteoWidget, ViewStates.Gone);
                widgetView.SetViewVisibility(Resource.Id.error_meteo_widget_config, ViewStates.Visible);
                widgetView.SetViewVisibility(Resource.Id.layoutTodayMeteo, ViewStates.Gone);

                widgetView.SetViewVisibility(Resource.Id.text_setting_message, ViewStates.Visible);

                // The banner shows "???" instead of a place name while setup is missing.
                widgetView.SetTextViewText(Resource.Id.text_banner_meteo, "???");
                return new List<WeatherDaily>();
            }

            Commune commune = null;
            string dateUpdate = null;
            WeatherAllData weatherOpenMeteo = null;

            // Only NetworkAccess.Internet triggers a live fetch. Every other state, including
            // constrained or local-only access, reads the cached LastResult.
            switch (Connectivity.NetworkAccess)
            {
                case NetworkAccess.Internet:

                    // Looks up the place by the stored code; a null result leads to the
                    // placeholder path below.
                    commune = WidgetHelper.GetCommuneByCodeInsee(configs["UrlApiCommuneByCodeInsee"], configs["CustomerName"], configs["ClePrivee"], lieuId);
                    if (commune == null)
                    {
                        // The placeholder day has zero values and MinValue dates. A row shows it
                        // as MinValue's weekday and day, " 0°/0°", and the cross icon, because
                        // CrenauxDePulverisation is false.
                        WeatherDaily meteoDaily = new WeatherDaily()
                        {
                            Date = DateTime.MinValue,
                            CategoriesTotal = "0;0;0;0",
                            CoucherDuSoleil = DateTime.MinValue,
                            LeverDuSoleil = DateTime.MinValue,
                            CouvertureNuageuseTotalMoy = 0,
                            CrenauxDePulverisation = false,
                            DirectionDuVentMoy = 0,
                            EnergiePotentielleDeConvectionDisponibleMoy = 0,
                            EvapoTranspirationTotal = 0,
                            HumiditeMoy = 0,
                            Icone = "/",
                            NeigeTotal = 0,
                            PluieTotal = 0,
                            PrecipitationTotal = 0,
                            PressionMoy = 0,
                            RayonnementSolaireTotal = 0,
                            TemperatureMax = 0,
                            TemperatureMin = 0,
                            TemperatureRessentieMax = 0,
                            TemperatureRessentieMin = 0,
                            VitesseDuVentEnRafaleMax = 0,
                            VitesseDuVentMoy = 0,
                        };


                        widgetView.SetViewVisibility(Resource.Id.groupMeteoWidget, ViewStates.Gone);
                        widgetView.SetViewVisibility(Resource.Id.error_meteo_widget_config, ViewStates.Visible);
                        widgetView.SetTextViewText(Resource.Id.text_banner_meteo, "???");
                        widgetView.SetViewVisibility(Resource.Id.layoutTodayMeteo, ViewStates.Gone);

                        // The same object is added three times so the day list still has three
                        // rows.
                        var weather = new List<WeatherDaily>();
                        weather.Add(meteoDaily);
                        weather.Add(meteoDaily);
                        weather.Add(meteoDaily);

                        return weather;
                    }

                    // GeoPoint2D holds "lat,lon". The first piece of the comma split is the
                    // latitude and the second is the longitude.
                    string GeoPoint2D = commune.GeoPoint2D;
                    var GeoPointLat = GeoPoint2D?.Split(',')[0];
                    var GeoPointLon = GeoPoint2D?.Split(',')[1];


                    double lat;
                    double lon;
                    try
                    {
                        // Parsing uses the invariant culture, whose decimal separator is the
                        // point of "45.76". When that fails, the retry swaps '.' for ',' in the
                        // current culture. For example, "45.76" becomes "45,76".
                        lat = double.Parse(GeoPointLat, System.Globalization.CultureInfo.InvariantCulture);
                        lon = double.Parse(GeoPointLon, System.Globalization.CultureInfo.InvariantCulture);

                    }

                    catch (System.FormatException)
                    {
                        lat = double.Parse(GeoPointLat.Replace('.', ','));
                        lon = double.Parse(GeoPointLon.Replace('.', ','));
                    }

                    // The forecast is requested for the parsed coordinates with the same customer
                    // name and key as the place lookup.
                    weatherOpenMeteo = WidgetHelper.GetMeteoByPosition(configs["UrlApiMeteoByPosition"], configs["CustomerName"], configs["ClePrivee"], lat, lon);

                    // The stamp is the local day/month and 24-hour time of this fetch.
                    dateUpdate = "MAJ: " + DateTime.Now.ToString("dd/MM HH:mm");

                    // Caches place, stamp and forecast as one JSON tuple. The offline branch reads
                    // it back in the same Tuple<Commune, string, WeatherAllData> shape, so the two
                    // must change together.
                    FileManager.WriteStringWithFileName(FileList.LastResult, JsonConvert.SerializeObject(new Tuple<Commune, string, WeatherAllData>(commune, dateUpdate, weatherOpenMeteo)));
                    break;
                default:

                    // Offline, the cached tuple keeps its original stamp, so the shown time is
                    // that of the last live fetch.
                    if (!string.IsNullOrEmpty(FileManager.ReadStringWithFileName(FileList.LastResult)))
                    {
                        var lastResultTumple = JsonConvert.DeserializeObject<Tuple<Commune, string, WeatherAllData>>(FileManager.ReadStringWithFileName(FileList.LastResult));
                        commune = lastResultTumple.Item1;
                        dateUpdate = lastResultTumple.Item2;
                        weatherOpenMeteo = lastResultTumple.Item3;

                    }
                    else
                    {
                        // With no cache there is nothing to show, and the empty list leaves the
                        // day rows empty.
                        widgetView.SetViewVisibility(Resource.Id.groupMeteoWidget, ViewStates.Gone);
                        widgetView.SetViewVisibility(Resource.Id.error_meteo_widget_config, ViewStates.Visible);
                        return new List<WeatherDaily>(); ;
                    }


                    break;
            }


            // From here on, commune, dateUpdate and weatherOpenMeteo have been set by one of the
            // two branches.
            widgetView.SetTextViewText(Resource.Id.text_banner_meteo, commune.NomComm);
            widgetView.SetTextViewText(Resource.Id.text_date_meteo, dateUpdate);

            // WeathersDaily needs at least three entries. Index 0 fills the today panel, and
            // indexes 1 and 2 fill the two forecast columns.
            var todayMeteo = weatherOpenMeteo.WeathersDaily[0];

            widgetView.SetImageViewResource(Resource.Id.imageView_today, GetIdImageMeteo(todayMeteo.Icone));
            widgetView.SetImageViewResource(Resource.Id.imageCrenauxToday, todayMeteo.CrenauxDePulverisation ? Resource.Drawable.ic_check_white_24dp : Resource.Drawable.ic_clear_white_24dp);
            widgetView.SetTextViewText(Resource.Id.text_temperature_max_meteo, string.Format("{0}°C", Math.Round(todayMeteo.TemperatureMax)));
            widgetView.SetTextViewText(Resource.Id.text_temperature_min_meteo, string.Format("{0}°C", Math.Round(todayMeteo.TemperatureMin)));
            // Wind shows as a compass point and a rounded speed; 100° at 12.4 gives "E, 12km/h".
            widgetView.SetTextViewText(Resource.Id.text_vent, string.Format("{0}, {1}km/h", GetWindCompassWithDeg(todayMeteo.DirectionDuVentMoy), Math.Round(todayMeteo.VitesseDuVentMoy)));
            widgetView.SetTextViewText(Resource.Id.text_humidity, string.Format("{0}%", Math.Round(todayMeteo.HumiditeMoy)));
            widgetView.SetTextViewText(Resource.Id.text_precipitation, string.Format("{0}mm", Math.Round(todayMeteo.PrecipitationTotal)));
            widgetView.SetTextViewText(Resource.Id.text_temperature_ressentie_max_meteo, string.Format("{0}°C", Math.Round(todayMeteo.TemperatureRessentieMax)));
            widgetView.SetTextViewText(Resource.Id.text_temperature_ressentie_min_meteo, string.Format(" - {0}°C", Math.Round(todayMeteo.TemperatureRessentieMin)));
            widgetView.SetTextViewText(Resource.Id.text_pression, string.Format("{0}hPa", Math.Round(todayMeteo.PressionMoy)));



            var tomorrowMeteo = weatherOpenMeteo.WeathersDaily[1];

            widgetView.SetImageViewResource(Resource.Id.imageViewPrevision1, GetIdImageMeteo(tomorrowMeteo.Icone));
            // Takes the abbreviated weekday, drops any trailing dot, then capitalises it, so
            // "abc." becomes "Abc".
            widgetView.SetTextViewText(Resource.Id.textLigne2ColonnePrevision1, FirstCharToUpper(tomorrowMeteo.Date.ToString("ddd").TrimEnd('.')));
            widgetView.SetImageViewResource(Resource.Id.imageCrenauxPrev1, tomorrowMeteo.CrenauxDePulverisation ? Resource.Drawable.ic_check_white_24dp : Resource.Drawable.ic_clear_white_24dp);
            widgetView.SetTextViewText(Resource.Id.textLigneMaxColonnePrevision1, string.Format("{0}°C", Math.Round(tomorrowMeteo.TemperatureMax)));
            widgetView.SetTextViewText(Resource.Id.textLigneMiniColonnePrevision1, string.Format("{0}°C", Math.Round(tomorrowMeteo.TemperatureMin)));

            var nextDayMeteo = weatherOpenMeteo.WeathersDaily[2];

            widgetView.SetImageViewResource(Resource.Id.imageViewPrevision2, GetIdImageMeteo(nextDayMeteo.Icone));
            widgetView.SetTextViewText(Resource.Id.textLigne2ColonnePrevision2, FirstCharToUpper(nextDayMeteo.Date.ToString("ddd").TrimEnd('.')));
            widgetView.SetImageViewResource(Resource.Id.imageCrenauxPrev2, nextDayMeteo.CrenauxDePulverisation ? Resource.Drawable.ic_check_white_24dp : Resource.Drawable.ic_clear_white_24dp);
            widgetView.SetTextViewText(Resource.Id.textLigneMaxColonnePrevision2, string.Format("{0}°C", Math.Round(nextDayMeteo.TemperatureMax)));
            widgetView.SetTextViewText(Resource.Id.textLigneMiniColonnePrevision2, string.Format("{0}°C", Math.Round(nextDayMeteo.TemperatureMin)));


            widgetView.SetViewVisibility(Resource.Id.groupMeteoWidget, ViewStates.Visible);
            widgetView.SetViewVisibility(Resource.Id.error_meteo_widget_config, ViewStates.Gone);
            // Returns the full list, so the day rows cover every day the forecast holds, today
            // included.
            return weatherOpenMeteo.WeathersDaily;
        }

        // Maps an icon code made of "Name_Count" pieces joined by ';' to a drawable. Neige
        // outranks Pluie, which outranks Nuages. With any of these, an Orage piece picks the storm
        // variant; otherwise a count of 1, 2 or anything else picks one of three drawables. With
        // none of them, or for "TempsClair" or an empty string, the ensoleille drawable is
        // returned. For example, "Pluie_2;Orage_1" gives pluie_orage.
        public static int GetIdImageMeteo(string strIcone)
        {
            if (strIcone != "TempsClair" && strIcone != string.Empty)
            {
                var details = new Dictionary<string, int>();
                //Jour;6_B;Nuit;_N
                foreach (var iconeStr in strIcone.Split(';'))
                {
                    // A count that does not parse as an int becomes 1, so "Nuages_x" counts as 1.
                    // A name that repeats within one code makes Dictionary.Add throw
                    // ArgumentException.
                    var strIconeArray = iconeStr.Split("_");
                    int nbValue;
                    if (int.TryParse(strIconeArray[1], out nbValue))
                    {
                        details.Add(strIconeArray[0], nbValue);

                    }
                    else
                    {
                        details.Add(strIconeArray[0], 1);
                    }

                }

                //Test si la liste contient des neiges
                if (details.ContainsKey("Neige"))
                {
                    if (details.ContainsKey("Orage"))
                    {
                        return Resource.Drawable.neige_orage;
                    }
                    else
                    {
                        switch (details["Neige"])
                        {
                            case 1:
                                return Resource.Drawable.icone_utilisateur_neige_un_20_10_2016;
                            case 2:
                                return Resource.Drawable.icone_utilisateur_neige_trois_20_10_2016;
                            default:
                                return Resource.Drawable.icone_utilisateur_neige_deux_20_10_2016;
                        }
                    }

                }
                else if (details.ContainsKey("Pluie"))
                {
                    if (details.ContainsKey("Orage"))
                    {
                        return Resource.Drawable.pluie_orage;
                    }
                    else
                    {
                        switch (details["Pluie"])
                        {
                            case 1:
                                return Resource.Drawable.icone_utilisateur_pluie_un_20_10_2016;
                            case 2:
                                return Resource.Drawable.icone_utilisateur_pluie_trois_20_10_2016;
                            default:
                                return Resource.Drawable.icone_utilisateur_pluie_deux_20_10_2016;
                        }
                    }

                }
                else if (details.ContainsKey("Nuages"))
                {
                    if (details.ContainsKey("Orage"))
                    {
                        return Resource.Drawable.nuages_orage;
                    }
                    else
                    {
                        switch (details["Nuages"])
                        {
                            case 1:
                                return Resource.Drawable.icone_utilisateur_nuage_un_20_10_2016;
                            case 2:
                                return Resource.Drawable.icone_utilisateur_nuage_trois_20_10_2016;
                            default:
                                return Resource.Drawable.icone_utilisateur_nuage_deux_20_10_2016;
                        }
                    }

                }
                else
                {
                    return Resource.Drawable.icone_utilisateur_ensoleille_20_10_2016;
                }
            }
            if (strIcone == "TempsClair" && !string.IsNullOrEmpty(strIcone) && strIcone.Contains("Orage"))
                return Resource.Drawable.clair_orage;

            return Resource.Drawable.icone_utilisateur_ensoleille_20_10_2016;

        }


        // Works like the adapter's version, except that null and empty input both throw
        // ArgumentException.
        public static string FirstCharToUpper(string input)
        {
            if (string.IsNullOrEmpty(input))
                throw new ArgumentException("null");
            return input.First().ToString().ToUpper() + input.Substring(1);
        }

        // Each of the 16 points spans 22.5° centred on its heading, and adding .5 before
        // truncation rounds to the nearest point. 100° gives 4.94, then 4, which is "E". 350°
        // gives 16.06, then 16 % 16 = 0, which is "N".
        public static string GetWindCompassWithDeg(double deg)
        {
            int val = (int)((deg / 22.5) + .5);
            string[] arr = new string[] { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSO", "SO", "OSO", "O", "ONO", "NO", "NNO" };
            return arr[(val % 16)];
        }



        // The whole root opens the app through the AnnouncementClick self-broadcast. The refresh
        // button sends the standard update action with these ids, which the base receiver turns
        // into another OnUpdate.
        private void RegisterClicks(Context context, int[] appWidgetIds, RemoteViews widgetView)
        {
            Intent intent = new Intent(context, typeof(WidgetMeteo));
            intent.SetAction(AppWidgetManager.ActionAppwidgetUpdate);
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            intent.PutExtra(AppWidgetManager.ExtraAppwidgetIds, appWidgetIds);

            widgetView.SetOnClickPendingIntent(Resource.Id.layoutRoot, GetPendingSelfIntent(context, AnnouncementClick));

            // Request code 0 is shared with the self-intent, but the actions differ, so Android
            // keeps two separate PendingIntents.
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.Immutable);

            widgetView.SetOnClickPendingIntent(Resource.Id.refresh_button_meteo, pendingIntent);
        }

        private static PendingIntent GetPendingSelfIntent(Context context, string action)
        {
            Intent intent = new Intent(context, typeof(WidgetMeteo));
            intent.SetAction(action);
            return PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.Immutable);
        }

        public override void OnReceive(Context context, Intent intent)
        {
            // The base call dispatches the standard widget actions, such as update, to OnUpdate;
            // only the custom click action is handled here.
            base.OnReceive(context, intent);
            if (AnnouncementClick.Equals(intent.Action))
            {

                PackageManager pm = context.PackageManager;
                try
                {
                    var packageName = context.PackageName;

                    // Starts the app's launcher activity with extras naming the page to open and
                    // its URL from the widget config. Any exception is swallowed, including the
                    // one from a null launch intent, and the click then does nothing.
                    Intent launchIntent = pm.GetLaunchIntentForPackage(packageName);

                    launchIntent.PutExtra("action_page_id_notif", "OPEN_WIDGET");
                    launchIntent.PutExtra("action_page_name", "MÉTÉO AGRICOLE");
                    launchIntent.PutExtra("action_page_url", WidgetHelper.GetConfigs()["UrlMeteo"]);

                    context.StartActivity(launchIntent);
                }
                catch
                {

                }
            }
        }

        // Custom action string that ties the click PendingIntent to the check in OnReceive, so
        // both must use this same value.
        private static string AnnouncementClick = "AnnouncementClickTagMeteo";

    }
}
