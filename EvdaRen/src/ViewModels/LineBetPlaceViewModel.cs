/*
 * Loads one match's full event from the server, groups its coefficients into collapsible sections,
 * and lets the user switch between the standard line and additional games and add or remove bets.
 * The constructor registers FullEventItemLoad with TaskManager. That load fetches the event,
 * builds ExtGamesUrl from it, and fetches the additional-games list the first time. It then
 * rebuilds Coefs and ExpandedCoefs and opens the first group. Picking an additional game changes
 * CurrentItem.ID and restarts the registered task, so the next load fetches that game. Setting
 * SelectedCoef posts the bet, and clearing it posts a removal.
 */
using EvdaRen.Handlers;
using EvdaRen.Managers;
using EvdaRen.Models;
using EvdaRen.Settings;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    class LineBetPlaceViewModel : AbstractLineDataViewModel<FullEventItemModel>
    {
        /// <summary>
        /// Holds the last non-null coefficient; a null set leaves it in place so RemoveBet can use
        /// its pointer.
        /// </summary>
        FullEventItemModel.Coefficient selectedCoef = null;
        private MatchesItemModel CurrentMatch { get; set; }
        private string ExtGamesUrl { get; set; }
        private FullEventItemModel currentItem;
        public FullEventItemModel CurrentItem
        {
            get => currentItem;
            set
            {
                currentItem = value;
                OnPropertyChanged("");
            }
        }
        /// <summary>
        /// Once RefreshAdditionalGames has run, entry 0 is a local "standard coefficients" item
        /// with no game ID, followed by the server's games.
        /// </summary>
        List<KeyValuePair<int, AdditionalGamesModel.Game>> extGamesList = new List<KeyValuePair<int, AdditionalGamesModel.Game>>();
        public List<KeyValuePair<int, AdditionalGamesModel.Game>> ExtGamesList
        {
            get => extGamesList;
            set
            {
                extGamesList = value;
                OnPropertyChanged("");
            }
        }
        /// <summary>
        /// Coefs holds every coefficient by group, while ExpandedCoefs has the same groups in the
        /// same order but holds items only for expanded groups; the two are matched by index.
        /// </summary>
        public ObservableCollection<CoefficientGroup> Coefs { get; set; }
        ObservableCollection<CoefficientGroup> expandedCoefs;
        public ObservableCollection<CoefficientGroup> ExpandedCoefs
        {
            get => expandedCoefs;
            set
            {
                expandedCoefs = value;
                OnPropertyChanged("");
            }
        }
        public FullEventItemModel.Coefficient SelectedCoef
        {
            get => selectedCoef;
            set
            {
                // A null value means deselection and removes the bet of the previously selected
                // coefficient.
                if (value != null)
                {
                    selectedCoef = value;
                    PlaceBetCommand?.Execute(null);
                }
                else
                {
                    RemoveBetCommand?.Execute(null);
                }
                OnPropertyChanged("");
            }
        }
        public override uint RefreshCollectionTaskID { get; set; }
        int selectedAdditionalGameIndex = 0;
        public int SelectedAdditionalGameIndex
        {
            get => selectedAdditionalGameIndex;
            set
            {
                // The index is stored even when it is out of range; only in-range values switch
                // the game.
                selectedAdditionalGameIndex = value;
                if (value >= 0 && ExtGamesList != null && selectedAdditionalGameIndex < ExtGamesList.Count)
                {
                    KeyValuePair<int, AdditionalGamesModel.Game> selectedExtGame = ExtGamesList[value];
                    // A game without an ID falls back to the match ID, e.g. selecting entry 0 (the
                    // local standard item, whose ID is unset) reloads the match's own line.
                    if (selectedExtGame.Value.ID.HasValue)
                        CurrentItem.ID = selectedExtGame.Value.ID.Value;
                    else
                        CurrentItem.ID = CurrentMatch.ID;
                    // Restarting the registered task reloads the event with the new
                    // CurrentItem.ID.
                    TaskManager.Instance.RestartTask(RefreshCollectionTaskID);
                    OnPropertyChanged("");
                }
            }
        }
        public LineBetPlaceViewModel(object item)
        {
            // Any other argument type leaves CurrentItem and CurrentMatch null and registers no
            // task.
            if (item is MatchesItemModel)
            {
                CurrentMatch = item as MatchesItemModel;
                CurrentItem = new FullEventItemModel()
                {
                    ID = CurrentMatch.ID
                };
                RefreshCollectionTaskID = TaskManager.Instance.RegisterTask(FullEventItemLoad);
            }
        }
        public override ICommand RefreshCollectionCommand => new Command(FullEventItemLoad);
        public ICommand RefreshAdditionalGamesCommand => new Command(RefreshAdditionalGames);
        public ICommand PlaceBetCommand => new Command(PlaceBet);
        public ICommand RemoveBetCommand => new Command(RemoveBet);
        public ICommand ShowOrHideCommand => new Command<CoefficientGroup>(ShowOrHide);

        private async void ShowOrHide(CoefficientGroup group)
        {
            await Task.Run(() =>
            {
                if (Coefs != null)
                {
                    // The group is looked up by key, so a group taken from ExpandedCoefs maps to
                    // the same index in both collections.
                    CoefficientGroup rootGroup = Coefs.Where(i => i.Key == group.Key).First();
                    int index = Coefs.IndexOf(rootGroup);
                    ShowOrHideGroup(index);
                }
            });
        }
        private async void FullEventItemLoad()
        {
            try
            {
                // The event ID is appended to the base URL, and the stored language is passed as
                // the format argument.
                Url = string.Format(WebSettings.DordanexBetsSystemUrls.FULL_LINE_EVENT_ITEM_URL + CurrentItem.ID, Application.Current.Properties["Language"]);
                string response = await ApiHandler.Instance.SendAsync(Url, System.Net.Http.HttpMethod.Get);
                CurrentItem = JsonConvert.DeserializeObject<FullEventItemModel>(response);
                // The games list is keyed by CurrentMatch.ID, not CurrentItem.ID, so it stays the
                // match's list while an additional game is shown.
                ExtGamesUrl = string.Format(WebSettings.GetMethodUrls.GET_LINE_EXT_GAMES_URL + CurrentMatch.ID, Application.Current.Properties["Language"], CurrentItem.sportID, CurrentItem.tourneyID);
                // Only an empty list triggers a fetch, so switching games does not refetch it;
                // RefreshData refetches it explicitly.
                if (ExtGamesList.Count == 0) RefreshAdditionalGamesCommand?.Execute(null);
                // GroupBy keeps first-appearance order: coefficients in groups A, B, A give group
                // A with two items, then group B with one.
                Coefs = new ObservableCollection<CoefficientGroup>(CurrentItem.coefGroups.GroupBy(x => x.ocGroupName)
                .Select(g => new CoefficientGroup(g.Key, new ObservableCollection<FullEventItemModel.Coefficient>(g), false))
                .ToList());
                // Every group starts empty and collapsed, so expansion state from a previous load
                // is dropped.
                ExpandedCoefs = new ObservableCollection<CoefficientGroup>(Coefs.Select(i => new CoefficientGroup(i.Key, new ObservableCollection<FullEventItemModel.Coefficient>(), false)));
                // Toggling group 0 opens the first group after each load.
                ShowOrHideGroup(0);
                NavigationHandler.ChangeCurrentViewState(States.Normal);
            }
            catch
            {
                // Any failure in fetching, parsing or grouping switches the view to the no-data
                // state.
                NavigationHandler.ChangeCurrentViewState(States.NoData, Resources.AppResources.errorUnableToLoadFullEvent);
            }
        }
        private async void RefreshAdditionalGames()
        {
            try
            {
                string response = await ApiHandler.Instance.SendAsync(ExtGamesUrl, System.Net.Http.HttpMethod.Get);
                // The list is built locally and assigned once, so bindings see a single change.
                List<KeyValuePair<int, AdditionalGamesModel.Game>> localList = new List<KeyValuePair<int, AdditionalGamesModel.Game>>()
            {
                new KeyValuePair<int, AdditionalGamesModel.Game>(0, new AdditionalGamesModel.Game()
                {
                    EXTENDET_NAME = Resources.AppResources.standartCoeffs
                })
            };
                // An unreadable games reply still leaves the standard entry; only a failed request
                // reaches the outer catch.
                try
                {
                    localList.AddRange(JsonConvert.DeserializeObject<AdditionalGamesModel>(response).AsEnumerable());
                }
                catch { }
                ExtGamesList = localList;

            }
            catch
            {
                NavigationHandler.ChangeCurrentViewState(States.NoData, Resources.AppResources.errorUnableToLoadFullEvent);
            }
        }
        public void ShowOrHideGroup(int index)
        {
            // Runs on the main thread because it changes bound collections, and ShowOrHide calls
            // it from a background task.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Coefs != null)
                {
                    // Out-of-range indexes are ignored, e.g. index 0 when the event has no groups.
                    if (index < ExpandedCoefs.Count && index < Coefs.Count && index >= 0)
                    {
                        ExpandedCoefs[index].Expanded = !ExpandedCoefs[index].Expanded;
                        if (ExpandedCoefs[index].Expanded)
                        {
                            Coefs[index].ToList().ForEach(i => ExpandedCoefs[index].Add(i));
                        }
                        else
                        {
                            Coefs[index].ToList().ForEach(i => ExpandedCoefs[index].Remove(i));
                        }
                    }
                }
            });
        }
        private async void PlaceBet()
        {
            try { await Task.Run(async () =>
            {
                // Blocks the bet when Cart.Odds multiplied by the new rate exceeds 1000, e.g. 50 ×
                // 25 = 1250 is refused; this path returns without an exception.
                if (CacheManager.Cart.Odds * SelectedCoef.rate > 1000)
                {
                    MessageHandler.DisplayErrorDescOnly(Resources.AppResources.maxCoefficientReached);
                    return;
                }
                // The pointer is read once so the server request and the local cart entry use the
                // same value.
                string pointer = SelectedCoef.betslipInfoFull.big_bet_pointer;
                var pointerObj = new
                {
                    big_bet_pointer = pointer,
                    locale = Application.Current.Properties["Language"]
                };
                string body = JsonConvert.SerializeObject(pointerObj);
                string response = await ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.ADD_TO_BETSLIP_URL, System.Net.Http.HttpMethod.Post, body);
                // The bet goes into the local cart only once the server took it; a refusal or a
                // reply that cannot be read is thrown and reported.
                if (JsonConvert.DeserializeObject<HTTPResponseObjectModel>(response).status != 0)
                    throw new Exception(Resources.AppResources.betCantBePurchased);
                CacheManager.Cart.AddToLocalCart(new LocalBet()
                {
                    big_bet_pointer = pointer,
                    eventId = SelectedCoef.betslipInfoFull.eventId
                });
            }); }
            catch (Exception)
            {
                // Both a refused bet and any other failure in the task show the same message.
                MessageHandler.DisplayErrorDescOnly(Resources.AppResources.betCantBePurchased);
            }
        }
        private async void RemoveBet()
        {
            try { await Task.Run(async () =>
            {
                // Uses the coefficient kept from the last non-null selection.
                string pointer = SelectedCoef.betslipInfoFull.big_bet_pointer;
                var pointerObj = new
                {
                    big_bet_pointer = pointer,
                };
                string body = JsonConvert.SerializeObject(pointerObj);
                string response = await ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.REMOVE_FROM_CART_URL, System.Net.Http.HttpMethod.Post, body);
                // The local cart entry is removed whenever the request completes without throwing;
                // the reply body is not inspected.
                CacheManager.Cart.RemoveFromLocalCart(pointer);
            }); }
            catch (Exception)
            {
                MessageHandler.DisplayErrorDescOnly(Resources.AppResources.connectionError);
            }
        }
        public override void RefreshData(params object[] data)
        {
            base.RefreshData(data);
            // After the base refresh, the additional-games list is fetched again.
            RefreshAdditionalGamesCommand?.Execute(null);
        }
    }
}
