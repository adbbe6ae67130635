using System.Globalization;

namespace EvdaRen
{
    // What the shared code asks of the phone through DependencyService; the Android head
    // implements each.

    public interface IToast
    {
        void ShowToast(string message);
    }

    public interface IUpdater
    {
        /// <returns>True when the download started, false when it failed, null while a permission is asked.</returns>
        bool? DownloadAppUpdate(string url);
    }

    public interface ILocalize
    {
        void SetLocale(CultureInfo culture);
        CultureInfo GetCurrentCultureInfo();
    }

    public interface IAppInfo
    {
        string GetAppVersion();
        string GetPlatform();
    }

    public interface IOrientationService
    {
        void Landscape();
        void Portrait();
    }

    public interface IFullScreenManager
    {
        void ToggleFullScreen(bool isFullScreen);
    }

    public interface IAppQuit
    {
        void Quit();
    }
}
