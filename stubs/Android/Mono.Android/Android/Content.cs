// Stand-in for Mono.Android's Android.Content (Context, Intent, IntentFilter, BroadcastReceiver) and
// Android.Content.PM (PackageManager, PackageInfo, Permission, ScreenOrientation): only the members the
// EvdaRen.Droid head calls; what Android itself would do is done by the phone stand-in (Android.StandIn).
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.StandIn;

namespace Android.Content
{
    /// <summary>Access to the phone's system: services, broadcasts, activities, packages, permissions.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string DownloadService = "download";

        public virtual string PackageName => Phone.Current.Manifest.Package;

        public virtual PackageManager PackageManager => Phone.Current.PackageManager;

        public virtual Java.Lang.Object GetSystemService(string name) => Phone.Current.GetSystemService(name);

        /// <summary>Registers a receiver for the broadcasts the filter matches; returns the sticky intent (none here).</summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Phone.Current.RegisterReceiver(receiver, filter);
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Phone.Current.UnregisterReceiver(receiver);

        public virtual void StartActivity(Intent intent)
        {
            if (intent == null) throw new ArgumentNullException(nameof(intent));
            if (!(this is Android.App.Activity) && (intent.Flags & ActivityFlags.NewTask) == 0)
                throw new Android.Util.AndroidRuntimeException(
                    "Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            Phone.Current.StartActivity(this, intent);
        }

        public virtual Permission CheckSelfPermission(string permission) => Phone.Current.CheckPermission(permission);
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x00000001,
        NewTask = 0x10000000,
    }

    /// <summary>A message to the system: what to do (Action) on what (Data, Type), with extras.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, long value)
        {
            _extras[name] = value;
            return this;
        }

        public long GetLongExtra(string name, long defaultValue) =>
            _extras.TryGetValue(name, out var value) && value is long l ? l : defaultValue;

        public override string ToString()
        {
            var text = "Intent { act=" + Action;
            if (Data != null) text += " dat=" + Data;
            if (Type != null) text += " typ=" + Type;
            if (Flags != 0) text += " flg=0x" + ((int)Flags).ToString("x");
            return text + " }";
        }
    }

    /// <summary>Which broadcast actions a receiver wants.</summary>
    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter(string action)
        {
            _actions.Add(action);
        }

        public bool HasAction(string action) => _actions.Contains(action);
    }

    /// <summary>Receives the broadcasts a registered IntentFilter matches, on the main thread.</summary>
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        None = 0,
    }

    /// <summary>What the installed package's manifest says about it.</summary>
    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }

        public long LongVersionCode { get; set; }
    }

    /// <summary>The phone's installed packages (here: the app, read from its AndroidManifest.xml).</summary>
    public abstract class PackageManager : Java.Lang.Object
    {
        public abstract PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags);

        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.Util
{
    public class AndroidException : Exception
    {
        public AndroidException(string message) : base(message)
        {
        }
    }

    public class AndroidRuntimeException : Exception
    {
        public AndroidRuntimeException(string message) : base(message)
        {
        }
    }
}
