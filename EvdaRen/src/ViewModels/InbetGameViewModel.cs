/*
 * Builds the URL of an embedded game from the selected game's source and switches the device to
 * landscape when constructed. The URL is fixed at construction.
 */
using EvdaRen.Models;
using EvdaRen.Settings;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    class InbetGameViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        InbetGameModel.InbetGame game;
        public InbetGameModel.InbetGame SelectedGame
        {
            get
            {
                return game;
            }
            private set
            {
                game = value;
                OnPropertyChanged("");
            }
        }

        string url = "";
        public string Url
        {
            get
            {
                return url;
            }
            private set
            {
                url = value;
                OnPropertyChanged("");
            }
        }

        public InbetGameViewModel(object obj)
        {
            // If obj is not an InbetGame, SelectedGame stays null, and the next line throws
            // NullReferenceException on reading source.
            if(obj is InbetGameModel.InbetGame)
                SelectedGame = obj as InbetGameModel.InbetGame;

            // Plain concatenation of the site URL, the iframe prefix and the game source, with no
            // separators added.
            Url = WebSettings.WEB_URL + WebSettings.InbetSlotsSystemUrls.INBET_IFRAME_PREFIX + SelectedGame.source;

            // Resolves the platform's IOrientationService through DependencyService and requests
            // landscape on every construction.
            DependencyService.Get<IOrientationService>().Landscape();
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
