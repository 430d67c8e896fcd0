// Stand-in for Syncfusion.XForms.Android.PopupLayout.SfPopupLayoutRenderer (Syncfusion.SfPopupLayout.XForms.Android): the
// Android head calls Init() at start; nothing needs registering here.
namespace Syncfusion.XForms.Android.PopupLayout
{
    public static class SfPopupLayoutRenderer
    {
        public static void Init()
        {
        }
    }
}
