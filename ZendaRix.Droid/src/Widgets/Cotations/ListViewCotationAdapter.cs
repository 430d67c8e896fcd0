/*
 * Supplies the rows of the quotation widget's list. CotationInfo holds one product, due date and
 * price as strings. ListViewCotationAdapter turns each entry into a row view. The list is handed
 * in at construction and never reloaded, because OnDataSetChanged does nothing.
 */
using System;
using System.Collections.Generic;
using Android;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using ZendaRix.Object.Json;
using static Android.Provider.BaseColumns;
using Android.Graphics;
using static ZendaRix.Object.Json.CommuneObject;
using Xamarin.Essentials;

namespace ZendaRix.Droid.Widgets.Cotations
{
    /// <summary>
    /// Plain holder that Json.NET fills by property name; all three values stay strings as
    /// received.
    /// </summary>
    public class CotationInfo
    {
        public string PRODUIT { get; set; }
        public string ECHEANCE { get; set; }
        public string PRIX { get; set; }

    }
    public class ListViewCotationAdapter : Java.Lang.Object, RemoteViewsService.IRemoteViewsFactory
    {
        private List<CotationInfo> listItemList;
        private Context context;

        public ListViewCotationAdapter(Context contextNew, List<CotationInfo> cotationInfos)
        {
            context = contextNew;
            listItemList = cotationInfos;

        }

        public int Count
        {
            get { return listItemList.Count; }
        }

        /// <summary>
        /// Ids are positions, which HasStableIds declares stable as long as the list is not
        /// reordered.
        /// </summary>
        public long GetItemId(int position)
        {
            return position;
        }


        /// <summary>
        /// Reads the widget configs again for every row. It alternates the background between two
        /// fixed colours by position parity, with even rows taking the first. The price text is
        /// coloured from WidgetColorTextCotationPrix, which must be six hex digits once "#FF" is
        /// prefixed.
        /// </summary>
        public RemoteViews GetViewAt(int position)
        {
            //Chargement des configurations widgets
            var publicConfigs = WidgetHelper.GetConfigs();

            var remoteView = new RemoteViews(context.PackageName, Resource.Layout.ligneWidgetCotation);
            var item =  listItemList[position];

            Color colorBackgroundOddEven;

            if (position % 2 == 0)
                colorBackgroundOddEven = Color.ParseColor("#FFFFFFFF");
            else
                colorBackgroundOddEven = Color.ParseColor("#FFE0E2E4");

            remoteView.SetTextColor(Resource.Id.text_prix, Color.ParseColor("#FF" + publicConfigs["WidgetColorTextCotationPrix"]));
            remoteView.SetTextViewText(Resource.Id.text_produit, item.PRODUIT);
            remoteView.SetTextViewText(Resource.Id.text_echeance, item.ECHEANCE);

            // Commas become points, any euro sign becomes a space, and one euro sign is appended.
            // For example, "12,50 €" gives "12.50  €".
            remoteView.SetTextViewText(Resource.Id.text_prix, item.PRIX.Replace(',','.').Replace('€', ' ') + "€");
            remoteView.SetInt(Resource.Id.ligneWidgetCotation, "setBackgroundColor", (int)colorBackgroundOddEven);

            return remoteView;
        }

        /// <summary>
        /// A null loading view lets Android show its default one.
        /// </summary>
        public RemoteViews LoadingView
        {
            get { return null;  }
        }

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
}
