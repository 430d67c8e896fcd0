/*
 * Launch activity that starts the Xamarin.Forms app, registers the Android implementations behind
 * the shared interfaces, and creates the notification channel that FirebaseService posts to. It
 * also receives https links for the listed host and taps on notifications. When it is launched
 * with redirect extras, it forwards the page id, name and URL to MainPage.OpenPageRedirect. Order
 * in OnCreate matters: layout resources come before base.OnCreate, Forms initialisation comes
 * before registration and LoadApplication, and the redirect runs after the app is loaded.
 */
using Xamarin.Forms.Platform.Android;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Syncfusion.XForms.Android.PopupLayout;
using Android.Gms.Common;
using System;
using Firebase.Messaging;
using Android.Runtime;
using ZendaRix.Droid.Notification;
using Xamarin.Forms;
using ZendaRix.Object.OtherApp;
using ZendaRix.Object;
using Plugin.CurrentActivity;
using Android.Content;
using AndroidX.Core.App;

namespace ZendaRix.Droid
{
    [Activity(Label = "GALNOLIO", Icon = "@drawable/Icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new string[] {  Android.Content.Intent.ActionView }, DataScheme = "https", DataHost = "www.magnesa.com", AutoVerify = true, Categories = new string[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable })]
    public class MainActivity : FormsAppCompatActivity
    {
        // Used as both channel id and channel name, and passed by FirebaseService to
        // NotificationCompat.Builder, so the two must stay in step.
        public static readonly string notificationChannelName = "XamarinNotifyChannel";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Must be assigned before base.OnCreate, which uses these tab and toolbar layouts.
            TabLayoutResource = Resource.Layout.tabs;
            ToolbarResource = Resource.Layout.toolbar;
            base.OnCreate(savedInstanceState);           
            // Flags must be set before Forms.Init reads them.
            global::Xamarin.Forms.Forms.SetFlags(new string[] { "UseLegacyRenderers" });
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            SfPopupLayoutRenderer.Init();

            DependencyService.Register<OpenAppAndroid>();
            DependencyService.Register<PermissionAndroid>();
            DependencyService.Register<NotificationHubAndroid>();
            DependencyService.Register<ShareAndroid>();

            // Stored so that PermissionAndroid can reach the running activity through
            // CrossCurrentActivity.
            CrossCurrentActivity.Current.Activity = this;

            LoadApplication(new App());
            Plugin.LocalNotifications.LocalNotificationsImplementation.NotificationIconId = Resource.Drawable.ic_stat_ic_notification;

            // Missing Play Services only logs a message; startup continues without push support.
            if (!IsPlayServiceAvailable())
            {
                Console.WriteLine("This device does not have Google Play Services and cannot receive push notifications.");
            }

            #region GestionNotif
            // The channel is created before any notification can be posted to it.
            CreateNotificationChannel();
            if (Intent.Extras != null)
            {

                // FirebaseService never adds action_page_id_notif, so page_id is null for its
                // notifications.
                var page_id = Intent.GetStringExtra("action_page_id_notif");
                var page_name = Intent.GetStringExtra("action_page_name");
                var page_url = Intent.GetStringExtra("action_page_url");

                // Redirect only when both name and URL are non-empty, the same condition
                // FirebaseService uses before adding them.
                if (page_name != null)
                {
                    if (page_name != string.Empty)
                    {
                        if (page_url != null)
                        {
                            if (page_url != string.Empty)
                            {
                                MainPage.OpenPageRedirect(page_id,page_name, page_url);
                            }
                        }
                    }
                }
            }

            #endregion
        }

        // Extras on an intent delivered to the running instance are not read here; only OnCreate
        // handles redirects.
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }


        // Returns true only for ConnectionResult.Success; any other code yields false.
        private bool IsPlayServiceAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                GoogleApiAvailability.Instance.IsUserResolvableError(resultCode);
                return false;
            }
            else
            {

                return true;
            }
        }
        private void CreateNotificationChannel()
        {

            // NotificationChannel exists only from Android O; on earlier versions no channel is
            // created.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channelName = notificationChannelName;
                var channelDescription = string.Empty;
                var channel = new NotificationChannel(channelName, channelName, NotificationImportance.Default)
                {
                    Description = channelDescription
                };

                var notificationManager = (NotificationManager)GetSystemService(NotificationService);

                notificationManager.CreateNotificationChannel(channel);
            }
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Passes results to Xamarin.Essentials so its pending permission requests complete,
            // then lets the base class handle them.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
