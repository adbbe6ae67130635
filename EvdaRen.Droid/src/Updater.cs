/*
 * Registers Updater as the Android implementation of IUpdater for Xamarin.Forms. It checks for a
 * file at FilePath and starts an APK download through the system DownloadManager into the public
 * Downloads folder. DownloadAppUpdate needs write-storage permission first: if it is missing, it
 * asks for it and returns null, so the caller must call again once it is granted. FilePath is
 * never set here; the caller sets it before checking.
 */
using System;
using System.IO;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using EvdaRen.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(Updater))]
namespace EvdaRen.Droid
{


    public class Updater : IUpdater
    {
        public string FilePath { get; set; }

        /// <summary>
        /// Check if apk is downloaded.
        /// </summary>
        /// <returns>True if specified path to file exists; otherwise, false.</returns>
        public bool CheckIfDownloadedFileExists()
        {
            var localFile = new Java.IO.File(FilePath);
            if (localFile.Exists())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Start app update routine.
        /// </summary>
        /// <param name="url">Url to downloadable file(apk).</param>
        /// <returns>True if app updater routine was initialized.</returns>
        public bool? DownloadAppUpdate(string url)
        {
            // Three results: null means permission was only requested, true means the download was
            // queued, false means setup failed.
            if (global::Android.Support.V4.Content.ContextCompat.CheckSelfPermission(Application.Context,
                    Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(Xamarin.Forms.Forms.Context as MainActivity,
                   new String[] { Manifest.Permission.WriteExternalStorage, Manifest.Permission.ReadExternalStorage }, 1);
                return null;
            }
            try
            {
                var uri = global::Android.Net.Uri.Parse(url);
                var request = new DownloadManager.Request(uri);
                request.SetTitle("ParyajPam");
                request.AllowScanningByMediaScanner();
                request.SetDestinationInExternalPublicDir(global::Android.OS.Environment.DirectoryDownloads, Path.GetFileName(url));
                request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
                request.SetMimeType(DownloadReceiver.ApkMimeType);
                var downloadManager = (DownloadManager)Application.Context.GetSystemService(Context.DownloadService);
                // The receiver is registered before Enqueue so the completion broadcast is caught,
                // and a new one is registered on every call.
                Application.Context.RegisterReceiver(new DownloadReceiver(), new IntentFilter(DownloadManager.ActionDownloadComplete));
                downloadManager.Enqueue(request);
                return true;
            }
            catch (System.Exception)
            {
                // Any exception from parsing the url, building the request or enqueueing it ends
                // here as false.
                return false;
            }
        }

    }

}
