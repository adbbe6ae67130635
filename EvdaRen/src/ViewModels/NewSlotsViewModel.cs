/*
 * Loads the slot game catalogue, lets the user filter it by section and opens a chosen game in a
 * web page. The constructor starts LoadGames, which fetches the list off the main thread, appends
 * the distinct section ids after the localized all entry in Groups, and sets SelectedGroup to 0.
 * Setting SelectedGroup runs UpdateGames, which fills ShownGames, the list the grid shows.
 * Selecting a game runs CreateSession, which requests a session and pushes a WebViewSlotPage with
 * the returned URL.
 */
using EvdaRen.Handlers;
using EvdaRen.Models;
using EvdaRen.Resources;
using EvdaRen.Settings;
using EvdaRen.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.ViewModels {
    internal class NewSlotsViewModel : INotifyPropertyChanged, IRefreshable {
        private List<NewSlotsGameModel.Game> _games = new List<NewSlotsGameModel.Game>();
        private List<NewSlotsGameModel.Game> _shownGames = new List<NewSlotsGameModel.Game>();
        /// <summary>
        /// Index 0 holds the all entry, which UpdateGames treats as no filter. Section ids are
        /// added after it.
        /// </summary>
        private List<String> _groups = new List<string>() { AppResources.all };
        private int _selectedGroup;

        #region Properties

        public List<NewSlotsGameModel.Game> Games {
            get => _games;
            set { _games = value; OnPropertyChanged(); }
        }

        public List<NewSlotsGameModel.Game> ShownGames {
            get => _shownGames;
            set { _shownGames = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Write-only: assigning a game starts a session for it and stores nothing.
        /// </summary>
        public NewSlotsGameModel.Game SelectedItem {
            set => CreateSessionCommand?.Execute(value);
        }

        public List<string> Groups {
            get => _groups;
            set { _groups = value; OnPropertyChanged(); }
        }

        public int SelectedGroup {
            get => _selectedGroup;
            set { 
                // Negative indexes are ignored, such as the -1 a picker reports when nothing is
                // selected.
                if (value < 0) return;
                _selectedGroup = value;
                UpdateGamesCommand?.Execute(_selectedGroup);
            }
        }

        public ICommand LoadGamesCommand => new Xamarin.Forms.Command(LoadGames);
        public ICommand CreateSessionCommand => new Xamarin.Forms.Command<NewSlotsGameModel.Game>(CreateSession);

        public ICommand UpdateGamesCommand => new Xamarin.Forms.Command<int>(UpdateGames);

        #endregion

        public NewSlotsViewModel() {
            LoadGamesCommand?.Execute(null);
        }

        private void UpdateGames(int index) {
            if (index < 0) return;
            // Index 0 shows the full Games list itself, not a copy. Any other index filters by the
            // section id at that position. For example, with Groups [all, a, b], index 2 keeps the
            // games whose SectionId is b.
            if (index == 0) ShownGames = Games;
            else ShownGames = Games.Where(x => x.SectionId == Groups[index]).ToList();
        }

        private async void LoadGames() {
            await Task.Run(async () => {
                try {
                    string response = await ApiHandler.Instance.SendAsync(WebSettings.SlotsSystemUrls.SLOTS_GAMES_LIST_URL, HttpMethod.Get);
                    JObject result = JObject.Parse(response);
                    // The payload sits under the response's result token. A missing token or bad
                    // JSON throws and lands in the catch below.
                    NewSlotsGameModel gameModel = result.SelectToken("result").ToObject<NewSlotsGameModel>();
                    // Distinct section ids are appended to the existing list. A second load would
                    // append them again, giving duplicate groups.
                    // The bound lists change on the main thread, where the picker and grid read them.
                    await Device.InvokeOnMainThreadAsync(() => {
                    Groups = Groups.Concat(gameModel.Games.Select(x => x.SectionId).Distinct()).ToList();
                    Games = gameModel.Games.ToList();
                    // Setting 0 runs UpdateGames(0), so ShownGames starts as the full list.
                    SelectedGroup = 0;
                    });

                    NavigationHandler.ChangeCurrentViewState(States.Normal);
                }
                catch {
                    // Any failure in fetching, parsing or updating switches the view to the
                    // no-data state with the slots error message.
                    NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorUnableToLoadSlots);
                }
            });
        }

        private async void CreateSession(NewSlotsGameModel.Game game) {
            // The body is a JSON object whose game_id is the game's Id, and the session URL from
            // the result token opens in a pushed WebViewSlotPage. Any exception, including one
            // from a null game, is swallowed and nothing opens.
            try {
                var data = new { game_id = game.Id };
                string body = JsonConvert.SerializeObject(data);
                string response = await ApiHandler.Instance.SendAsync(WebSettings.SlotsSystemUrls.SLOTS_CREATE_SESSION, HttpMethod.Post, body);
                JObject result = JObject.Parse(response);
                NewSlotsSessionModel sessionModel = result.SelectToken("result").ToObject<NewSlotsSessionModel>();
                NavigationHandler.PushToPage(new WebViewSlotPage(sessionModel.SessionUrl), false);
            }
            catch {}
        }

        #region INotifyPropertyChanged

        public void RefreshData(params object[] data) {
            
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Without CallerMemberName the default name is empty, so each property setter here
        /// announces a change of every property.
        /// </summary>
        private void OnPropertyChanged(string propertyName = "") {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
