// Stand-in for Mono.Android's Android.App (Application, Activity, ActivityAttribute, DownloadManager):
// only the members the EvdaRen.Droid head calls; the phone stand-in (Android.StandIn) plays Android.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;

namespace Android.App
{
    /// <summary>The app's process-wide context.</summary>
    public class Application : Context
    {
        /// <summary>The application context of the running app.</summary>
        public static Context Context => Phone.Current.ApplicationContext;
    }

    /// <summary>Marks an activity for the manifest; MainLauncher = the one the launcher starts.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }
    }

    /// <summary>One screen of the app. The phone calls its lifecycle methods on the main thread.</summary>
    public class Activity : Context
    {
        private ScreenOrientation _requestedOrientation = ScreenOrientation.Unspecified;

        public Activity()
        {
            Window = new Android.Views.Window(this);
        }

        public bool IsFinishing { get; private set; }

        public Android.Views.Window Window { get; }

        public ScreenOrientation RequestedOrientation
        {
            get => _requestedOrientation;
            set
            {
                if (_requestedOrientation == value) return;
                _requestedOrientation = value;
                Phone.Current.OnOrientationRequested(this, value);
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>The back key; by default the activity finishes.</summary>
        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Phone.Current.OnActivityFinishing(this);
        }

        /// <summary>Finishes this activity and those below it in the task (here the task has only this one).</summary>
        public void FinishAffinity() => Finish();

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformStart() => OnStart();

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();

        internal void PerformDestroy() => OnDestroy();
    }

    public enum DownloadVisibility
    {
        Visible = 0,
        VisibleNotifyCompleted = 1,
        Hidden = 2,
        VisibleNotifyOnlyCompletion = 3,
    }

    /// <summary>
    /// The system download service: downloads a request's address with HttpClient into the phone's
    /// storage, then broadcasts ActionDownloadComplete with the download id.
    /// </summary>
    public class DownloadManager : Java.Lang.Object
    {
        public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
        public const string ExtraDownloadId = "extra_download_id";

        private const string ContentPrefix = "content://downloads/all_downloads/";

        private static readonly HttpClient Http = new HttpClient();
        private readonly Phone _phone;
        private readonly System.Collections.Concurrent.ConcurrentDictionary<long, string> _done =
            new System.Collections.Concurrent.ConcurrentDictionary<long, string>();
        private long _lastId;

        internal DownloadManager(Phone phone)
        {
            _phone = phone;
        }

        /// <summary>Starts the download in the background and returns its id.</summary>
        public long Enqueue(Request request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            long id = Interlocked.Increment(ref _lastId);
            Task.Run(() => DownloadAsync(id, request));
            return id;
        }

        /// <summary>content:// address of a successfully downloaded file, or null.</summary>
        public Android.Net.Uri GetUriForDownloadedFile(long id) =>
            _done.ContainsKey(id) ? Android.Net.Uri.Parse(ContentPrefix + id) : null;

        /// <summary>The file behind a content:// address this service gave out, or null.</summary>
        internal string ResolveContentUri(Android.Net.Uri uri)
        {
            var text = uri?.ToString() ?? "";
            if (!text.StartsWith(ContentPrefix, StringComparison.Ordinal)) return null;
            return long.TryParse(text.Substring(ContentPrefix.Length), out var id) && _done.TryGetValue(id, out var file) ? file : null;
        }

        private async Task DownloadAsync(long id, Request request)
        {
            string file = null;
            bool ok = false;
            try
            {
                var address = new System.Uri(request.Address.ToString());
                string name = request.SubPath ?? Path.GetFileName(address.LocalPath);
                if (string.IsNullOrEmpty(name)) name = "downloadfile";
                string dir = Path.Combine(_phone.ExternalStorageDirectory, request.DirType ?? Android.OS.Environment.DirectoryDownloads);
                file = FreeName(Path.Combine(dir, name));
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (var response = await Http.GetAsync(address, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    using (var body = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var output = File.Create(file))
                        await body.CopyToAsync(output).ConfigureAwait(false);
                }
                _done[id] = file;
                ok = true;
            }
            catch (Exception e)
            {
                _phone.Log("Download " + id + " failed: " + e.Message);
                try { if (file != null && File.Exists(file)) File.Delete(file); } catch (IOException) { }
            }

            if (request.Visibility == DownloadVisibility.VisibleNotifyCompleted || request.Visibility == DownloadVisibility.VisibleNotifyOnlyCompletion)
                _phone.Notify((request.Title ?? Path.GetFileName(file ?? "")) + ": " + (ok ? "Download complete" : "Download unsuccessful"));

            _phone.SendBroadcast(new Intent(ActionDownloadComplete).PutExtra(ExtraDownloadId, id));
        }

        /// <summary>Like Android, an existing file is kept and the new one gets "-1", "-2"... before its extension.</summary>
        private static string FreeName(string path)
        {
            if (!File.Exists(path)) return path;
            string dir = Path.GetDirectoryName(path), stem = Path.GetFileNameWithoutExtension(path), ext = Path.GetExtension(path);
            for (int i = 1; ; i++)
            {
                string candidate = Path.Combine(dir, stem + "-" + i + ext);
                if (!File.Exists(candidate)) return candidate;
            }
        }

        /// <summary>What to download and where it goes.</summary>
        public class Request : Java.Lang.Object
        {
            public Request(Android.Net.Uri uri)
            {
                Address = uri ?? throw new ArgumentNullException(nameof(uri));
            }

            internal Android.Net.Uri Address { get; }
            internal string Title { get; private set; }
            internal string MimeType { get; private set; }
            internal string DirType { get; private set; }
            internal string SubPath { get; private set; }
            internal bool ScannedByMediaScanner { get; private set; }
            internal DownloadVisibility Visibility { get; private set; } = DownloadVisibility.Visible;

            public Request SetTitle(string title)
            {
                Title = title;
                return this;
            }

            /// <summary>Lets the media scanner index the file (this phone has no media library to add it to).</summary>
            public void AllowScanningByMediaScanner() => ScannedByMediaScanner = true;

            /// <summary>Saves the file as subPath in the public folder dirType of the external storage.</summary>
            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                DirType = dirType;
                SubPath = subPath;
                return this;
            }

            public Request SetNotificationVisibility(DownloadVisibility visibility)
            {
                Visibility = visibility;
                return this;
            }

            public Request SetMimeType(string mimeType)
            {
                MimeType = mimeType;
                return this;
            }
        }
    }
}
