// Stand-in for Android.App (Application, Activity, Service, the manifest attributes, notifications and pending intents),
// AndroidX.Core (ContextCompat, ActivityCompat, NotificationCompat), Android.Gms.Common (Play services: present),
// Plugin.CurrentActivity, Plugin.LocalNotifications and Xamarin.Essentials.Platform's Android entry point.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        static readonly Application context = new Application();
        /// <summary>The app's context (its process).</summary>
        public static Context Context => context;
    }

    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }

        internal void PerformCreate()
        {
            OnCreate(null);
            OnStart();
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            OnDestroy();
            PhoneOS.ActivityFinished(this);
        }
    }

    public abstract class Service : ContextWrapper { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Label { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { }
        public string Resource { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public bool AutoVerify { get; set; }

        public bool Matches(string action, Uri data)
            => Actions.Contains(action) && (DataScheme == null || DataScheme == data.Scheme)
               && (DataHost == null || string.Equals(DataHost, data.Host, StringComparison.OrdinalIgnoreCase));
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// Only the id is kept in this stub; the name and importance are dropped. On Android, the
        /// channel holds both.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
        public string Id { get; }
        public string Description { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public bool AutoCancel { get; set; }
        public PendingIntent ContentIntent { get; set; }
    }

    /// <summary>The system's notification service: channels and the shade.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        public static readonly NotificationManager Instance = new NotificationManager();
        public readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();
        /// <summary>The shade, oldest first (id, notification).</summary>
        public readonly List<(int Id, Notification Notification)> Shade = new List<(int, Notification)>();

        internal void Reset() { Channels.Clear(); Shade.Clear(); }

        public static NotificationManager FromContext(Context context) => Instance;

        public void CreateNotificationChannel(NotificationChannel channel) => Channels[channel.Id] = channel;

        public void Notify(int id, Notification notification)
        {
            if (notification.ChannelId == null || !Channels.ContainsKey(notification.ChannelId))
            {
                PhoneOS.Report("Notification refusée (canal inconnu) : " + notification.Title);
                return;
            }
            Shade.RemoveAll(n => n.Id == id);
            Shade.Add((id, notification));
        }

        /// <summary>The user taps the newest notification of the shade.</summary>
        public bool TapLast()
        {
            if (Shade.Count == 0) return false;
            var last = Shade[Shade.Count - 1];
            if (last.Notification.AutoCancel) Shade.Remove(last);
            last.Notification.ContentIntent?.Send();
            return true;
        }
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 1073741824, NoCreate = 536870912, CancelCurrent = 268435456, UpdateCurrent = 134217728, Immutable = 67108864, Mutable = 33554432 }

    public class PendingIntent : Java.Lang.Object
    {
        enum Kind { Activity, Broadcast, Service }
        readonly Kind kind;
        public Intent Intent { get; }
        PendingIntent(Kind kind, Intent intent) { this.kind = kind; Intent = intent; }

        /// <summary>
        /// The request code and flags are ignored in this stub, so each call builds a new pending
        /// intent. Android instead matches an existing one by request code and applies
        /// UpdateCurrent, NoCreate and the other flags.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Activity, intent);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Broadcast, intent);

        public void Send()
        {
            if (kind == Kind.Activity) PhoneOS.StartActivity(Intent);
            else PhoneOS.SendBroadcast(Intent);
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => PhoneOS.CheckPermission(permission);
    }
}

namespace AndroidX.Core.App
{
    using Android.App;

    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => PhoneOS.RequestPermissions(activity, permissions, requestCode);
    }

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();
            public Builder(Context context, string channelId) { notification.ChannelId = channelId; }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            /// <summary>
            /// The icon is dropped in this stub, so a notification with no small icon still posts.
            /// Android rejects such a notification.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetShowWhen(bool showWhen) => this;
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Notification Build() => notification;
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult { public const int Success = 0; public const int ServiceMissing = 1; }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        /// <summary>Play services' state on this phone: present, unless a test takes them away.</summary>
        public int Status { get; set; } = ConnectionResult.Success;
        public int IsGooglePlayServicesAvailable(Context context) => Status;
        /// <summary>
        /// Always false in this stub. Play services answers true for errors the user can resolve,
        /// such as missing services.
        /// </summary>
        public bool IsUserResolvableError(int errorCode) => false;
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity { Android.App.Activity Activity { get; set; } }

    public static class CrossCurrentActivity
    {
        sealed class Implementation : ICurrentActivity { public Android.App.Activity Activity { get; set; } }
        public static ICurrentActivity Current { get; } = new Implementation();
    }
}

namespace Plugin.LocalNotifications
{
    public class LocalNotificationsImplementation
    {
        public static int NotificationIconId { get; set; }
    }
}

namespace Xamarin.Essentials
{
    /// <summary>Essentials' Android entry point (kept here: it takes an Android type). The Essentials stand-in asks no
    /// runtime permission, so there is no pending request to complete.</summary>
    public static class Platform
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}
