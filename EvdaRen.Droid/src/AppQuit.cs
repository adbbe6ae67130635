using Android.App;
using EvdaRen.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(AppQuit))]
namespace EvdaRen.Droid
{
    /// <summary>
    /// Closes the app by finishing its activities.
    /// </summary>
    public class AppQuit : IAppQuit
    {
        public void Quit()
        {
            (Xamarin.Forms.Forms.Context as Activity)?.FinishAffinity();
        }
    }
}
