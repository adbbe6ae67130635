/*
 * Loads the game list at construction and on each refresh, then filters it by the selected tab
 * into ShownGames for the view. Games holds the full list and ShownGames the filtered copy.
 * SelectedViewIndex and RefreshGames both rerun ChangeCurrentGames, which keeps the two in step. A
 * load failure switches the shared view state to NoData, and success sets it to Normal.
 */
using EvdaRen.Handlers;
using EvdaRen.Models;
using EvdaRen.Resources;
using EvdaRen.Settings;
using EvdaRen.Views;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Windows.Input;
using Xamarin.Forms;
using static EvdaRen.Models.InbetGameModel;

namespace EvdaRen.ViewModels
{
    class SlotsViewModel : INotifyPropertyChanged, IRefreshable
    {
        /// <summary>
        /// Holds the same strings in the same order as SlotsTypes, so tab position i maps to
        /// SlotsTypes[i].
        /// </summary>
        public List<string> Tabs
            => new List<string>()
            {
                "slot",
                "egame",
                "betting"
            };
        public Dictionary<int, string> SlotsTypes
            => new Dictionary<int, string>()
            {
                {0, "slot" },
                {1, "egame" },
                {2, "betting" }
            };
        private int selectedViewIndex = 0;
        /// <summary>
        /// Setting it refilters ShownGames at once. An index other than 0, 1 or 2 makes the
        /// SlotsTypes lookup throw KeyNotFoundException out of this setter.
        /// </summary>
        public int SelectedViewIndex
        {
            get => selectedViewIndex;
            set
            {
                selectedViewIndex = value;
                ChangeCurrentGamesCommand?.Execute(null);
                OnPropertyChanged();
            }
        }

        private List<InbetGame> games = new List<InbetGame>();
        public List<InbetGame> Games
        {
            get => games;
            set
            {
                games = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<InbetGame> shownGames = new ObservableCollection<InbetGame>();
        public ObservableCollection<InbetGame> ShownGames
        {
            get => shownGames;
            set
            {
                shownGames = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Write-only. A non-null selection opens the game in a new WebViewSlotPage, and a null
        /// value is ignored.
        /// </summary>
        public InbetGame SelectedItem
        {
            set
            {
                if (value != null)
                {
                    NavigationHandler.PushToPage(new WebViewSlotPage(value));
                }
            }
        }

        public SlotsViewModel()
        {
            // RefreshGames is async void, so the constructor returns before the list arrives and
            // Games stays empty until then.
            RefreshGamesCommand?.Execute(null);
        }

        /// <summary>
        /// Each read builds a new Command around the method.
        /// </summary>
        public ICommand RefreshGamesCommand => new Command(RefreshGames);
        public ICommand ChangeCurrentGamesCommand => new Command(ChangeCurrentGames);

        private async void RefreshGames()
        {
            try
            {
                var response = await ApiHandler.Instance.SendAsync(WebSettings.InbetSlotsSystemUrls.INBET_GAMES_LIST_URL, HttpMethod.Get);
                JObject result = JObject.Parse(response);
                // The games are the values of the applications dictionary under the result token;
                // the dictionary keys are dropped.
                InbetGameModel gameModel = result.SelectToken("result").ToObject<InbetGameModel>();
                Games = gameModel.applications.Values.ToList();
                // Refilters for the current tab so ShownGames reflects the new list.
                ChangeCurrentGamesCommand?.Execute(null);
                NavigationHandler.ChangeCurrentViewState(States.Normal);
            }
            catch
            {
                // Any failure lands here, including a missing result token, which makes ToObject
                // fail. Games and ShownGames keep their previous values.
                NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorUnableToLoadSlots);
            }
        }

        private void ChangeCurrentGames()
        {
            // Matches each game's type exactly and case-sensitively against the tab key. For
            // example, index 1 keeps only games whose type is egame.
            ShownGames = new ObservableCollection<InbetGame>(Games.Where((t) => t.type.Equals(SlotsTypes[SelectedViewIndex])));
        }

        /// <summary>
        /// The arguments are ignored; a refresh always reloads the whole list from the server.
        /// </summary>
        public void RefreshData(params object[] data) 
            => RefreshGamesCommand?.Execute(null);

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// There is no caller-name attribute, so every setter raises the event with an empty name.
        /// Under INotifyPropertyChanged, an empty name means all properties changed.
        /// </summary>
        void OnPropertyChanged(string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion
    }
}
