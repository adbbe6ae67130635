/*
 * Runs a text search for line or live events and opens the bet view for a picked result. The
 * constructor fixes the search type and the base URL. SearchCommand appends the escaped text,
 * fetches the results and deserializes them into ResultsList while IsBusy is set, then sets the
 * view state. Setting SelectedItem to a result runs NavigateToEvent, which opens the bet view that
 * matches the stored type.
 */
using EvdaRen.Handlers;
using EvdaRen.Models;
using EvdaRen.Settings;
using EvdaRen.Views;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.ViewModels {
    internal class SearchViewModel : INotifyPropertyChanged {
        #region Public properties

        public string SearchString {
            get { return searchString; }
            set {
                searchString = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Base URL to which the escaped search text is appended. It stays empty for any type other
        /// than Line or Live.
        /// </summary>
        public string Url { get; set; } = "";

        public bool IsBusy {
            get { return isBusy; }
            set {
                isBusy = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<SearchModel.SearchResult> ResultsList {
            get { return resultsList; }
            set {
                resultsList = value;
                OnPropertyChanged();
            }
        }

        private string searchString = "";
        private bool isBusy = false;

        private SearchModel.SearchResult selectedItem;
        private SearchType selectedType;

        public SearchModel.SearchResult SelectedItem {
            get { return selectedItem; }
            set {
                selectedItem = value;
                // A cleared selection opens nothing.
                if (value != null)
                    NavigateToEventCommand?.Execute(null);
                OnPropertyChanged();
            }
        }

        private ObservableCollection<SearchModel.SearchResult> resultsList = new ObservableCollection<SearchModel.SearchResult>();

        #endregion

        public SearchViewModel(SearchType type) {
            if (type == SearchType.Line) {
                selectedType = SearchType.Line;
                // The app's stored Language property fills the format placeholder, and reading it
                // throws if that key was never stored.
                Url = String.Format(WebSettings.GetMethodUrls.SEARCH_LINE_EVENTS_URL, Application.Current.Properties["Language"]);
            }
            if (type == SearchType.Live) {
                selectedType = SearchType.Live;
                Url = String.Format(WebSettings.GetMethodUrls.SEARCH_LIVE_EVENTS_URL, Application.Current.Properties["Language"]);
            }

            NavigationHandler.ChangeCurrentViewState(States.Normal);
        }

        #region Command declaration

        public ICommand SearchCommand => new Command(Search);

        public ICommand NavigateToEventCommand => new Command(NavigateToEvent);

        #endregion

        #region Commands realization

        private async void Search() {
            try {
                IsBusy = true;
                // The search text is escaped and appended to the end of the URL.
                string url = Url + Uri.EscapeDataString(SearchString);
                string response = await Handlers.SearchHandler.Instance.SendAsync(url, System.Net.Http.HttpMethod.Get);
                // A null response counts as no results: the busy flag is cleared and the
                // empty-list state is shown, while the previous ResultsList stays in place.
                if (response == null) {
                    IsBusy = false;
                    NavigationHandler.ChangeCurrentViewState(States.EmptyList);
                    return;
                }

                // The body must be a JSON array of results, and it replaces the whole collection
                // rather than adding to it.
                ResultsList = new ObservableCollection<SearchModel.SearchResult>(JsonConvert.DeserializeObject<SearchModel.SearchResult[]>(response));

                NavigationHandler.ChangeCurrentViewState(States.Normal);

                IsBusy = false;

                OnPropertyChanged(nameof(ResultsList));
            }
            catch (Exception e) {
                // Any failure clears IsBusy and shows the error state with the exception's
                // message.
                IsBusy = false;
                NavigationHandler.ChangeCurrentViewState(States.Error, e.Message);
            }
        }

        private void NavigateToEvent() {
            // Only the ID is copied into the match model passed to the bet view. Reached through
            // the SelectedItem setter, SelectedItem is non-null here.
            MatchesItemModel matchItem = new MatchesItemModel {
                ID = SelectedItem.ID
            };
            if (selectedType == SearchType.Line)
                NavigationHandler.NavigateToView(typeof(LineBetPlaceView), true, false, null, null, matchItem);
            if (selectedType == SearchType.Live)
                NavigationHandler.NavigateToView(typeof(LiveBetPlaceView), true, false, null, null, matchItem);
            OnPropertyChanged();
        }
        #endregion

        #region Interface INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The default name is empty, so each setter call here announces a change of every
        /// property.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = "") {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
