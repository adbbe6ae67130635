using Android.App;
using Android.Views;
using EvdaRen.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(FullScreenManager))]
namespace EvdaRen.Droid
{
    /// <summary>
    /// Hides or shows the status bar by switching the activity window's full-screen flag.
    /// </summary>
    public class FullScreenManager : IFullScreenManager
    {
        public void ToggleFullScreen(bool isFullScreen)
        {
            if (!(Xamarin.Forms.Forms.Context is Activity activity))
                return;

            if (isFullScreen)
                activity.Window.AddFlags(WindowManagerFlags.Fullscreen);
            else
                activity.Window.ClearFlags(WindowManagerFlags.Fullscreen);
        }
    }
}
