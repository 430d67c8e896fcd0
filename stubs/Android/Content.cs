// Stand-in for Android.Content (Context, Intent, ComponentName, BroadcastReceiver), Android.Content.PM (PackageManager,
// permissions), Android.Net.Uri, Android.Runtime, Android.Manifest and the namespaces the head only imports.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public virtual string PackageName => PhoneOS.PackageName;
        public virtual PM.PackageManager PackageManager => PM.PackageManager.Instance;
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual void StartActivity(Intent intent) => PhoneOS.StartActivity(intent);
        /// <summary>
        /// This stub gives only the notification service and returns null for any other name, while
        /// Android returns the named system service.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name)
            => name == NotificationService ? Android.App.NotificationManager.Instance : null;
    }

    public class ContextWrapper : Context { }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x04000000, NewTask = 0x10000000, SingleTop = 0x20000000, NoHistory = 0x40000000 }

    public enum IntentUriType { None = 0, Scheme = 1, AndroidAppScheme = 2 }

    public class ComponentName : Java.Lang.Object
    {
        /// <summary>
        /// The package name is dropped in this stub, while Android's ComponentName keeps it.
        /// </summary>
        public ComponentName(string pkg, string cls) { ClassName = cls; }
        public ComponentName(Context context, string cls) : this(context.PackageName, cls) { }
        public string ClassName { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context context, Type type) { ComponentType = type; Package = context.PackageName; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Package { get; set; }
        /// <summary>The app class the intent names explicitly (activity, receiver or service).</summary>
        public Type ComponentType { get; set; }
        /// <summary>
        /// Gives a new, empty Bundle whenever extras exist, while Android's bundle holds them.
        /// Here, values can only be read through GetStringExtra and GetIntArrayExtra.
        /// </summary>
        public Bundle Extras => extras.Count == 0 ? null : new Bundle();
        public IEnumerable<string> ExtrasText => extras.Select(e => e.Key + "=" + (e.Value is int[] a ? string.Join(",", a) : e.Value));

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetPackage(string package) { Package = package; return this; }
        /// <summary>
        /// Flags and categories are ignored in this stub. Android stores them on the intent and
        /// uses them when starting an activity.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;
        public Intent SetFlags(ActivityFlags flags) => this;
        public Intent AddCategory(string category) => this;
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, int[] value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;
        public int[] GetIntArrayExtra(string name) => extras.TryGetValue(name, out var v) ? v as int[] : null;

        public string ToUri(IntentUriType type)
            => "intent:" + Data + "#Intent;" + (Action != null ? "action=" + Action + ";" : "") + (ComponentType != null ? "component=" + ComponentType.FullName + ";" : "")
               + string.Concat(ExtrasText.Select(e => "S." + Uri.EscapeDataString(e) + ";")) + "end";
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024, UiMode = 512, ScreenLayout = 256, SmallestScreenSize = 2048 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    [Flags]
    public enum PackageInfoFlags { Activities = 1, MetaData = 128 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public static readonly PackageManager Instance = new PackageManager();

        public class NameNotFoundException : Exception { public NameNotFoundException(string name) : base(name) { } }

        public Intent GetLaunchIntentForPackage(string packageName)
        {
            if (packageName == PhoneOS.PackageName) return PhoneOS.LauncherIntent();
            if (packageName == null || !PhoneOS.InstalledPackages.ContainsKey(packageName)) return null;
            return new Intent(Intent.ActionMain) { Package = packageName };
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
            => PhoneOS.InstalledPackages.TryGetValue(packageName, out var version)
                ? new PackageInfo { VersionName = version }
                : throw new NameNotFoundException(packageName);
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        /// <summary>Resource ids are the constants compiled into the app; nothing to update on this phone.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string BindRemoteviews = "android.permission.BIND_REMOTEVIEWS";
        }
    }
}

namespace Android.Provider
{
    public static class BaseColumns { }
}

namespace Android.Preferences
{
    public static class PreferenceManager { }
}

namespace Android.Nfc
{
    public static class NfcAdapter { }
}
