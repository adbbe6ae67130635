// Stand-in for Xamarin.Forms.Platform.Android (the Forms Android platform, not on this machine):
// Forms.Init/Forms.Context and FormsAppCompatActivity.LoadApplication, the members the head calls,
// plus the activity lifecycle and back key as Forms' Android platform handles them. The work is done
// by the phone stand-in (Android.StandIn.Phone).
using System;
using Android.StandIn;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The activity Forms was initialised with.</summary>
        public static global::Android.Content.Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity ?? throw new ArgumentNullException(nameof(activity));
            Phone.Current.InitForms(activity);
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>An activity that shows a Forms Application: its start, sleep and resume follow the activity.</summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;
        private bool _started;
        private bool _stopped;

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Phone.Current.LoadApplication(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application == null) return;
            if (!_started)
            {
                _started = true;
                _application.SendStart();
            }
            else if (_stopped)
            {
                _application.SendResume();
            }
            _stopped = false;
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (_application == null || _stopped) return;
            _stopped = true;
            _application.SendSleep();
        }

        /// <summary>The back key goes to the shown page first; unhandled, it closes the top modal page, else the activity.</summary>
        public override void OnBackPressed()
        {
            var mainPage = _application?.MainPage;
            if (mainPage != null)
            {
                var modals = mainPage.Navigation.ModalStack;
                var top = modals.Count > 0 ? modals[modals.Count - 1] : mainPage;
                if (top.SendBackButtonPressed()) return;
                if (modals.Count > 0)
                {
                    mainPage.Navigation.PopModalAsync();
                    return;
                }
            }
            base.OnBackPressed();
        }
    }
}
