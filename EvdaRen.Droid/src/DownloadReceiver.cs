using Android.App;
using Android.Content;

namespace EvdaRen.Droid
{
    /// <summary>
    /// Registered by Updater while an update downloads: when the DownloadManager reports the download
    /// complete, opens the downloaded apk in the package installer.
    /// </summary>
    public class DownloadReceiver : BroadcastReceiver
    {
        internal const string ApkMimeType = "application/vnd.android.package-archive";

        public override void OnReceive(Context context, Intent intent)
        {
            if (intent?.Action != DownloadManager.ActionDownloadComplete)
                return;

            // One receiver per download: it is done once its download has ended, whatever the outcome.
            Application.Context.UnregisterReceiver(this);

            long downloadId = intent.GetLongExtra(DownloadManager.ExtraDownloadId, -1);
            if (downloadId == -1)
                return;

            var downloadManager = (DownloadManager)context.GetSystemService(Context.DownloadService);

            // Null when the download failed.
            var apkUri = downloadManager.GetUriForDownloadedFile(downloadId);
            if (apkUri == null)
                return;

            var install = new Intent(Intent.ActionView);
            install.SetDataAndType(apkUri, ApkMimeType);
            // Started from a receiver, outside any activity; the installer reads the file through the content uri.
            install.AddFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
            context.StartActivity(install);
        }
    }
}
