/*
 * Android renderer for EnhancedTabbedPage that finds the bottom navigation bar when the element is
 * attached and, on every layout pass, replaces that bar's background with a thin semi-transparent
 * grey line. OnLayout reads the field that OnElementChanged fills, so the search must have found
 * the bar before the first layout.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Google.Android.Material.BottomNavigation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(ZendaRix.EnhancedTabbedPage), typeof(ZendaRix.Droid.EnhancedTabbedPageRenderer))]
namespace ZendaRix.Droid
{
    public class EnhancedTabbedPageRenderer : TabbedPageRenderer
    {
        /// <summary>
        /// Set by OnElementChanged; if more than one matching child exists, the last one found is
        /// kept.
        /// </summary>
        private BottomNavigationView _bottomNavigationView;

        public EnhancedTabbedPageRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
            // With the bar at the bottom, the renderer holds a RelativeLayout whose children include the BottomNavigationView.
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is Android.Widget.RelativeLayout layout)
                    for (int j = 0; j < layout.ChildCount; j++)
                        if (layout.GetChildAt(j) is BottomNavigationView view)
                            _bottomNavigationView = view;
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            // An alpha of 178 out of 255 makes the fill about 70% opaque.
            var myShape = new ShapeDrawable { Alpha = 178 };
            myShape.Paint.Color = Xamarin.Forms.Color.FromHex("CDCDCD").ToAndroid();
            myShape.Paint.SetStyle(Paint.Style.Fill);

            // Apply shape drawable as background and add insets at the bottom for the line thickness.
            LayerDrawable layerDrawable = new LayerDrawable(new Drawable[] { myShape });
            // Insetting the only layer from the bottom by Height - 2 leaves just the top 2 pixels
            // painted: for a bar 112 px tall the inset is 110, giving a 2 px line along the top
            // edge. The drawable is rebuilt on each layout so it follows the current height.
            layerDrawable.SetLayerInset(0, 0, 0, 0, _bottomNavigationView.Height - 2);
            _bottomNavigationView.SetBackground(layerDrawable);
        }
    }
}
