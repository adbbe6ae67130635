// Stand-in for the smaller parts of Mono.Android the EvdaRen.Droid head calls: Android (Manifest),
// Android.OS (Bundle, Environment), Android.Net (Uri), Android.Widget (Toast), Android.Views (Window,
// WindowManagerFlags), Android.Runtime (ResourceIdManager).
using System;
using Android.Content;
using Android.StandIn;

namespace Android
{
    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string Internet = "android.permission.INTERNET";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string RequestInstallPackages = "android.permission.REQUEST_INSTALL_PACKAGES";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.OS
{
    /// <summary>Saved instance state (the phone starts activities afresh, with none).</summary>
    public sealed class Bundle : Java.Lang.Object
    {
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}

namespace Android.Net
{
    /// <summary>An address (http, file, content...).</summary>
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        private sealed class StringUri : Uri
        {
            private readonly string _text;

            public StringUri(string text)
            {
                _text = text;
            }

            public override string ToString() => _text;
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>A short message over the screen; the phone prints it as "Toast: text".</summary>
    public class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(string text)
        {
            _text = text;
        }

        /// <summary>Like Android, only a thread with a Looper (here: the main thread) can make a toast.</summary>
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            Phone.Current.RequireMainThread("Can't toast on a thread that has not called Looper.prepare()");
            return new Toast(text ?? "");
        }

        public void Show() => Phone.Current.ShowToast(_text);
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x00000400,
        ForceNotFullscreen = 0x00000800,
    }

    /// <summary>The activity's window; the phone reports its full-screen state.</summary>
    public class Window : Java.Lang.Object
    {
        private readonly Android.App.Activity _activity;

        internal Window(Android.App.Activity activity)
        {
            _activity = activity;
        }

        internal WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => SetFlags(Flags | flags);

        public void ClearFlags(WindowManagerFlags flags) => SetFlags(Flags & ~flags);

        private void SetFlags(WindowManagerFlags flags)
        {
            var old = Flags;
            Flags = flags;
            if ((old & WindowManagerFlags.Fullscreen) != (flags & WindowManagerFlags.Fullscreen))
                Phone.Current.OnFullScreenChanged(_activity, (flags & WindowManagerFlags.Fullscreen) != 0);
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// On Android this copies the app's final resource ids into the library Resource classes. The
        /// phone stand-in keeps no compiled resources, so the ids written in Resource.Designer.cs stay.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
