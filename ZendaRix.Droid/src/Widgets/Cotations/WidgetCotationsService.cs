/*
 * Builds the quotation list factory. The JSON array in the "dataCotation" extra loses any leading
 * byte-order mark, which would stop Json.NET parsing, and is deserialised into CotationInfo items
 * wrapped in a ListViewCotationAdapter.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;
using Newtonsoft.Json;

namespace ZendaRix.Droid.Widgets.Cotations
{
    [Service(Permission = Android.Manifest.Permission.BindRemoteviews, Exported = false)]
    public class WidgetCotationsService : RemoteViewsService
    {

        public override RemoteViewsService.IRemoteViewsFactory OnGetViewFactory(Intent intent)
        {
            var dataListSerialize = intent.GetStringExtra("dataCotation");
            dataListSerialize = dataListSerialize.TrimStart('\uFEFF');
            var dataList = JsonConvert.DeserializeObject<List<CotationInfo>>(dataListSerialize);
            var weatherFactory = new ListViewCotationAdapter(this.ApplicationContext, dataList);
            return weatherFactory;
        }
    }
}
