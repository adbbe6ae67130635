using Android.App;
using Android.OS;

namespace EvdaRen.Droid
{
    /// <summary>
    /// The launcher activity: starts Forms and shows the shared EvdaRen application.
    /// </summary>
    [Activity(Label = "EvdaRen", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
        }
    }
}
