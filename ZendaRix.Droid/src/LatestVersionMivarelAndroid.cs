/*
 * Reads the installed Android version, compares it with a version string fetched from a configured
 * URL, and opens the store page by intent. Shared Xamarin.Forms code gets it through the
 * dependency service.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using PCLAppConfig;
using Xamarin.Forms;
using ZendaRix.Object.CrossLatestVersionMivarel;

[assembly: Dependency(typeof(ZendaRix.Droid.LatestVersionMivarelAndroid))]
namespace ZendaRix.Droid
{
    /// <summary>
    /// Installed version from the app's package, latest version from the store, store page opened by intent.
    /// </summary>
    public class LatestVersionMivarelAndroid : ILatestVersionMivarel
    {
        static Context Context => Android.App.Application.Context;

        public string InstalledVersionNumber => Context.PackageManager.GetPackageInfo(Context.PackageName, 0).VersionName;

        public async Task<bool> IsUsingLatestVersion()
        {
            var latest = await new HttpClient().GetStringAsync(ConfigurationManager.AppSettings["UrlStoreVersion"] + "?package=" + Context.PackageName);
            // Equal versions count as latest; store "1.4.0" against installed "1.3.9" gives false.
            // Throws if either string isn't a dotted numeric version.
            return new Version(latest.Trim()) <= new Version(InstalledVersionNumber);
        }

        public Task OpenAppInStore()
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + Context.PackageName));
            // Starting an activity from the application context, not an Activity, requires
            // NewTask.
            intent.AddFlags(ActivityFlags.NewTask);
            Context.StartActivity(intent);
            return Task.CompletedTask;
        }
    }
}
