// Stand-in for ZXing.Net.Mobile.Forms.ZXingDefaultOverlay: the frame drawn over the camera view; it shows nothing here.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingDefaultOverlay : View
    {
    }
}
