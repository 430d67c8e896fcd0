/*
 * IOpenApp implementation that launches another installed app, whose package name comes from the
 * Farmleap_package_Android app setting, and passes data as the "host" extra. If there is no launch
 * intent for the package, it opens the Play Store page for that package instead.
 */
using Android.App;
using Android.Content;
using Android.Net;
using ZendaRix.Object.OtherApp;
using PCLAppConfig;
using Xamarin.Forms;

namespace ZendaRix.Droid
{
    [Activity(Label = "OpenAppAndroid")]
    public class OpenAppAndroid : Activity, IOpenApp
    {
        string packageZaltezo = "com.companyname.ZendaRix";
        string packageMyOsApp = "com.analysinformatique.myOSapp";
        string packageOpenOtherApp = "com.companyname.testopenotherapp";
        public OpenAppAndroid()
        {
        }


        [System.Obsolete]
        public void OpenExternalApp(string data)
        {
            // GetLaunchIntentForPackage returns null when the package is not installed or has no
            // launcher activity, which selects the store branch.
            Intent intent = Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(ConfigurationManager.AppSettings["Farmleap_package_Android"]);

            if (intent != null)
            {
                //Add extra data with "host" as a key   
                intent.AddFlags(ActivityFlags.NewTask);
                intent.PutExtra("host", data);                //Start activity   
                Forms.Context.StartActivity(intent);
            }
            else
            {
                //Go to play store if required package not installed   
                intent = new Intent(Intent.ActionView);
                intent.AddFlags(ActivityFlags.NewTask);
                intent.SetData(Uri.Parse("market://details?id=" + ConfigurationManager.AppSettings["Farmleap_package_Android"]));
                Forms.Context.StartActivity(intent);
            }
        }

    }
}
