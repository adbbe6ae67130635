/*
 * Both public methods go through SetOrientation, which sets the requested orientation on the
 * activity behind Forms.Context, so the lock holds until one of the methods is called again.
 */
using Android.App;
using Android.Content.PM;
using EvdaRen.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(OrientationService))]
namespace EvdaRen.Droid
{
    /// <summary>
    /// Locks the activity to landscape (slot games) or portrait.
    /// </summary>
    public class OrientationService : IOrientationService
    {
        public void Landscape()
        {
            SetOrientation(ScreenOrientation.Landscape);
        }

        public void Portrait()
        {
            SetOrientation(ScreenOrientation.Portrait);
        }

        private static void SetOrientation(ScreenOrientation orientation)
        {
            // Without an activity the call does nothing and raises no error.
            if (Xamarin.Forms.Forms.Context is Activity activity)
                activity.RequestedOrientation = orientation;
        }
    }
}
