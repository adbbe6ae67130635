/*
 * Registered with the Xamarin.Forms DependencyService so shared code can read the installed
 * package's version name and a fixed platform name.
 */
using Android.App;
using EvdaRen.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(AppInfo))]
namespace EvdaRen.Droid
{
    /// <summary>
    /// The installed package's version and the platform name.
    /// </summary>
    public class AppInfo : IAppInfo
    {
        public string GetAppVersion()
        {
            var context = Application.Context;
            // Flags 0 asks for no extra package details, since only VersionName is read.
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        public string GetPlatform()
        {
            return "Android";
        }
    }
}
