/*
 * Builds the weather day-list factory. The JSON in the "dataMeteo" extra, written by
 * WidgetMeteo.OnUpdate, loses any leading byte-order mark and is deserialised into WeatherDaily
 * items. These are wrapped in a ListViewMeteoAdapter bound to the application context.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;
using ZendaRix.Object.Json;
using Newtonsoft.Json;

namespace ZendaRix.Droid.Widgets.Meteo
{
    [Service(Permission = Android.Manifest.Permission.BindRemoteviews, Exported = false)]
    public class WidgetMeteoService : RemoteViewsService
    {

        public override RemoteViewsService.IRemoteViewsFactory OnGetViewFactory(Intent intent)
        {
            var dataListSerialize = intent.GetStringExtra("dataMeteo");
            dataListSerialize = dataListSerialize.TrimStart('\uFEFF');
            var dataList = JsonConvert.DeserializeObject<List<MeteoObject.WeatherDaily>>(dataListSerialize);
            var weatherFactory = new ListViewMeteoAdapter(this.ApplicationContext, dataList);
            return weatherFactory;
        }
    }
}
