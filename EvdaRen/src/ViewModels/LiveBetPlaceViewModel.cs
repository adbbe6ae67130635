/*
 * Drives the live betting screen for one match. It loads the full event, groups its coefficients
 * by group name and shows them in groups that can be opened and closed, and it asks the server to
 * add a chosen coefficient to the cart or remove it. RefreshFullEvent builds both lists from
 * scratch, while KeepRefreshingCollection polls the same event and merges new rates only into
 * groups that are open. Coefs holds every coefficient of each group and ExpandedCoefs holds the
 * groups as shown, with both lists using the same index positions. Picking an additional game
 * changes CurrentItem.ID and reloads the event, and setting SelectedCoef places or removes a bet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using EvdaRen.Handlers;
using EvdaRen.Managers;
using EvdaRen.Models;
using EvdaRen.Resources;
using EvdaRen.Settings;
using EvdaRen.Views;
using Newtonsoft.Json;
using Xamarin.Forms;
using static EvdaRen.Handlers.NavigationHandler;

namespace EvdaRen.ViewModels
{
    /// <summary>
    /// Bound to the live bet view; the type argument sets the element type of the inherited
    /// Collection that each poll fills.
    /// </summary>
    class LiveBetPlaceViewModel : AbstractLiveDataViewModel<FullEventItemModel.Coefficient>
    {
        FullEventItemModel currentItem;
        /// <summary>
        /// Replaced with each server reply, and every set also rebuilds the clock text in
        /// TotalMinutes.
        /// </summary>
        public FullEventItemModel CurrentItem
        {
            get { return currentItem; }
            set
            {
                currentItem = value;
                // Reads the period fields from CurrentMatch, so CurrentMatch must be set before
                // CurrentItem, as the constructor does. value.time is in seconds and is cut to
                // whole minutes: 2730 gives "45'".
                TotalMinutes = CurrentMatch.period_name + " " + CurrentMatch.period + " " + ((int)TimeSpan.FromSeconds(value.time).TotalMinutes).ToString() + "'";
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Every coefficient of the event, one group per ocGroupName, in the order the groups first
        /// appear in the reply; shown groups are filled from here.
        /// </summary>
        public ObservableCollection<CoefficientGroup> Coefs { get; set; }
        /// <summary>
        /// Match the view was opened for; its ID is the fallback when the standard coefficients are
        /// picked again, and it is part of the additional games request.
        /// </summary>
        public MatchesItemModel CurrentMatch { get; private set; }
        /// <summary>
        /// Set on each full refresh, so the additional games request depends on a full refresh
        /// having run first.
        /// </summary>
        string ExtGamesUrl { get; set; }
        /// <summary>
        /// Kept so the poll can unregister itself once another view is current.
        /// </summary>
        uint KeepRefreshingCollectionTaskID { get; set; }
        uint RefreshCollectionTaskID { get; set; }

        /// <summary>
        /// Groups as shown, with the same keys and order as Coefs, but each group holds items only
        /// while Expanded is true.
        /// </summary>
        ObservableCollection<CoefficientGroup> expandedCoefs = new ObservableCollection<CoefficientGroup>();
        public ObservableCollection<CoefficientGroup> ExpandedCoefs
        {
            get { return expandedCoefs; }
            set
            {
                expandedCoefs = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Choices for the additional game picker; entry 0 stands for the standard coefficients and
        /// carries no game ID.
        /// </summary>
        List<KeyValuePair<int, AdditionalGamesModel.Game>> extGamesList = new List<KeyValuePair<int, AdditionalGamesModel.Game>>();
        public List<KeyValuePair<int, AdditionalGamesModel.Game>> ExtGamesList
        {
            get { return extGamesList; }
            set
            {
                extGamesList = value;
                OnPropertyChanged();
            }
        }

        FullEventItemModel.Coefficient selectedCoef = null;
        /// <summary>
        /// Setting a coefficient stores it and asks the server to add it to the cart. Setting null
        /// leaves the stored value in place, so RemoveBet removes the last chosen coefficient.
        /// </summary>
        public FullEventItemModel.Coefficient SelectedCoef
        {
            get { return selectedCoef; }
            set
            {
                if (value != null)
                {
                    selectedCoef = value;
                    PlaceBetCommand?.Execute(null);
                }
                else
                {
                    RemoveBetCommand?.Execute(null);
                }
                OnPropertyChanged();
            }
        }

        string totalMinutes;
        public string TotalMinutes
        {
            get
            {
                return totalMinutes;
            }
            set
            {
                totalMinutes = value;
                OnPropertyChanged();
            }
        }

        LiveMatchStatistics statistics;
        public LiveMatchStatistics Statistics
        {
            get
            {
                return statistics;
            }
            set
            {
                statistics = value;
                OnPropertyChanged();
            }
        }

        int selectedAdditionalGameIndex = 0;
        /// <summary>
        /// Picking entry 0 restores the match ID, and any other entry with an ID loads that game's
        /// event instead; both cases reload through RefreshFullEvent.
        /// </summary>
        public int SelectedAdditionalGameIndex
        {
            get
            {
                return selectedAdditionalGameIndex;
            }
            set
            {
                selectedAdditionalGameIndex = value;

                // An index outside the list is still stored, but it loads nothing and raises no
                // change notice.
                if ((value >= 0) && (value < ExtGamesList.Count))
                {
                    var group = ExtGamesList[value];
                    if (group.Value.ID != null)
                        CurrentItem.ID = group.Value.ID.Value;
                    else
                        CurrentItem.ID = CurrentMatch.ID;

                    RefreshFullEventCommand?.Execute(null);

                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Does nothing unless it is given a MatchesItemModel, which leaves CurrentMatch and
        /// CurrentItem null.
        /// </summary>
        public LiveBetPlaceViewModel(object item)
        {
            if(item is MatchesItemModel)
            {
                CurrentMatch = item as MatchesItemModel;

                CurrentItem = new FullEventItemModel() { ID = CurrentMatch.ID };
                try
                {
                    // Started once this view is shown, as the poll stops itself while another view is current.
                    Device.BeginInvokeOnMainThread(() => KeepRefreshingCollectionTaskID = TaskManager.Instance.RegisterTask(KeepRefreshingCollection, true, true, true));
                }
                catch (Exception)
                {
                    NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorUnableToLoadFullEvent);
                }
                // The full load runs as a separate registered task and uses the ID set on
                // CurrentItem above.
                RefreshCollectionTaskID = TaskManager.Instance.RegisterTask(RefreshFullEvent, true, false, true);
            }
        }

        /// <summary>
        /// The inherited refresh action reloads the whole event, which also closes every group
        /// except the first.
        /// </summary>
        public override ICommand RefreshDataCommand => RefreshFullEventCommand;

        /// <summary>
        /// Each read of these properties builds a new Command object.
        /// </summary>
        public ICommand RefreshFullEventCommand => new Command(RefreshFullEvent);
        public ICommand RefreshAdditionalGamesCommand => new Command(RefreshAdditionalGames);
        public ICommand KeepRefreshingCollectionCommand => new Command(KeepRefreshingCollection);

        public ICommand PlaceBetCommand => new Command(PlaceBet);
        public ICommand RemoveBetCommand => new Command(RemoveBet);

        public ICommand ShowOrHideCommand => new Command<CoefficientGroup>(ShowOrHide);
        /// <summary>
        /// The group passed in may come from ExpandedCoefs, so it is matched by Key in Coefs to
        /// find the shared index. This works because ExpandedCoefs is built from Coefs in the same
        /// order.
        /// </summary>
        async void ShowOrHide(CoefficientGroup group)
        {
            await Task.Run(() =>
            {
                if (this.Coefs != null)
                {
                    var gr = Coefs.Where(i => i.Key == group.Key).First();

                    var index = Coefs.IndexOf(gr);

                    this.ShowOrHideGroup(index);

                }
            });
        }

        /// <summary>
        /// Full load: fetches the event by CurrentItem.ID and rebuilds Statistics, both coefficient
        /// lists and the games URL. It then opens the first group and sets the view to normal, and
        /// any failure switches the view to the no data state.
        /// </summary>
        async void RefreshFullEvent()
        {
            try
            {
                Url = string.Format(WebSettings.DordanexBetsSystemUrls.FULL_LIVE_EVENT_ITEM_URL, Application.Current.Properties["Language"]) + $"{CurrentItem.ID}";
                var response = await ApiHandler.Instance.SendAsync(Url, HttpMethod.Get);
                CurrentItem = JsonConvert.DeserializeObject<FullEventItemModel>(response);
                Statistics = new LiveMatchStatistics(CurrentItem.time, 
                                                     CurrentItem.scores, 
                                                     CurrentItem.period, 
                                                     CurrentItem.period_name,
                                                     CurrentItem.pscores,
                                                     CurrentItem.gym);

                // Uses CurrentMatch.ID rather than CurrentItem.ID, so the game list stays tied to
                // the match even while an additional game is loaded.
                ExtGamesUrl = string.Format(WebSettings.GetMethodUrls.GET_LIVE_EXT_GAMES_URL, Application.Current.Properties["Language"], CurrentItem.sportID, CurrentItem.tourneyID) + CurrentMatch.ID;
                
                // The game list is fetched only while it is empty, so switching games does not
                // fetch it again. ExtGamesUrl has to be set above before this call.
                if (ExtGamesList.Count == 0)
                    RefreshAdditionalGamesCommand?.Execute(null);

                // GroupBy keeps groups in the order their first coefficient appears. For example,
                // coefficients in groups A, B, A give group A with two items, then group B.
                var groups = CurrentItem.coefGroups.GroupBy(x => x.ocGroupName);
                ObservableCollection<CoefficientGroup> result = new ObservableCollection<CoefficientGroup>();
                if (groups != null)
                {
                    foreach (var item in groups)
                    {
                        result.Add(new CoefficientGroup(item.Key, new ObservableCollection<FullEventItemModel.Coefficient>(item)));
                    }
                    Coefs = result;
                }

                // Every shown group starts empty and closed; ShowOrHideGroup(0) then opens the
                // first one and fills it from Coefs.
                ExpandedCoefs = new ObservableCollection<CoefficientGroup>(Coefs.Select(i => new CoefficientGroup(i.Key, new ObservableCollection<FullEventItemModel.Coefficient>(), false)));

                ShowOrHideGroup(0);
                NavigationHandler.ChangeCurrentViewState(States.Normal);
            }
            catch (Exception)
            {
                NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorUnableToLoadFullEvent);
            }
        }
        /// <summary>
        /// Poll step: fetches the same event with the current Unix time in milliseconds added to
        /// the URL, then merges the reply into open groups only. Closed groups keep their old Coefs
        /// content until the next full load.
        /// </summary>
        async void KeepRefreshingCollection()
        {
            // Unregisters once another view is current, but this run still goes on to fetch.
            if (NavigationHandler.GetCurrentView().GetType() != typeof(LiveBetPlaceView))
                TaskManager.Instance.UnregisterTask(KeepRefreshingCollectionTaskID);

            if (CurrentItem != null)
            {
                Url = string.Format(WebSettings.DordanexBetsSystemUrls.FULL_LIVE_EVENT_ITEM_URL, Application.Current.Properties["Language"]) + $"{CurrentItem.ID}/" + $"{DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}";
                try
                {
                    var response = await ApiHandler.Instance.SendAsync(Url, HttpMethod.Get);
                    CurrentItem = JsonConvert.DeserializeObject<FullEventItemModel>(response);
                    Statistics = new LiveMatchStatistics(CurrentItem.time,
                                                         CurrentItem.scores,
                                                         CurrentItem.period,
                                                         CurrentItem.period_name,
                                                         CurrentItem.pscores,
                                                         CurrentItem.gym);

                    // Collection holds every coefficient of the reply, across all groups.
                    Collection = new List<FullEventItemModel.Coefficient>(CurrentItem.coefGroups);
                    foreach (CoefficientGroup group in ExpandedCoefs.Where(gr => gr.Expanded))
                    {
                        int index = ExpandedCoefs.IndexOf(group);
                        foreach (FullEventItemModel.Coefficient coef in Collection.Where(item => 
                            item.ocGroupName == group.Key))
                        {
                            // Coefficients are matched by betNameLong, so a bet whose rate changed
                            // still counts as the same bet.
                            FullEventItemModel.Coefficient item = ExpandedCoefs[index].Where(it => 
                                it.betNameLong == coef.betNameLong).FirstOrDefault();

                            if (!Collection.Contains(item))
                                ExpandedCoefs[index].Remove(coef);

                            if (item != null)
                            {
                                // Only a changed rate replaces the shown item. For example, a
                                // shown 1.85 and a new 1.90 swaps in the new object at the same
                                // position, while equal rates keep the old object.
                                if (item.rate != coef.rate)
                                {
                                    int itemIndex = ExpandedCoefs[index].IndexOf(item);
                                    ExpandedCoefs[index][itemIndex] = coef;
                                }
                            }
                            else
                            {
                                // A bet that the shown group lacks is added at the end.
                                ExpandedCoefs[index].Add(coef);
                            }
                        }
                        // Iterates over a copy because the group is changed inside the loop. A
                        // shown bet is dropped only when no coefficient of any group in the reply
                        // has its betNameLong.
                        foreach (var abandonedCoef in ExpandedCoefs[index].ToList())
                        {
                            if (!Collection.Any(x=> x.betNameLong == abandonedCoef.betNameLong))
                            {
                                ExpandedCoefs[index].Remove(abandonedCoef);
                            }
                        }
                        // Coefs gets its own copy of the merged group, so collapsing, which empties
                        // the shown group, leaves Coefs able to fill it again.
                        Coefs[index] = new CoefficientGroup(group.Key, new ObservableCollection<FullEventItemModel.Coefficient>(ExpandedCoefs[index]));
                    }
                    // Raised once after all groups are merged.
                    OnPropertyChanged("ExpandedCoefs");
                }
                catch (Exception)
                {
                    // A failed poll leaves the screen as it is; the next one tries again.
                }
            }
        }

        /// <summary>
        /// Loads the additional games from ExtGamesUrl, with the standard entry under key 0 placed
        /// first so the picker always has it.
        /// </summary>
        async void RefreshAdditionalGames()
        {
            try
            {
                var response = await ApiHandler.Instance.SendAsync(ExtGamesUrl, HttpMethod.Get);

                var localList = new List<KeyValuePair<int, AdditionalGamesModel.Game>>();

                localList.Add(new KeyValuePair<int, AdditionalGamesModel.Game>(0, new AdditionalGamesModel.Game()
                    { EXTENDET_NAME = AppResources.standartCoeffs }));
                try
                {
                    // A reply that cannot be read leaves only the standard entry and does not
                    // change the view state.
                    localList.AddRange(JsonConvert.DeserializeObject<AdditionalGamesModel>(response).AsEnumerable());
                }
                catch (Exception)
                {

                }
                // The list is replaced as a whole, which raises one change notice.
                ExtGamesList = localList;
            }
            catch (Exception)
            {
                // Only a failed request switches the view to the no data state.
                NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorUnableToLoadFullEvent);
            }
        }

        /// <summary>
        /// Shows or hides a group of coefficients, using its index
        /// </summary>
        /// <param name="index"> index of certain group of coefficients in ExpandedCoefs collection</param>
        public void ShowOrHideGroup(int index)
        {
            // Runs on the main thread because it changes collections bound to the view. An index
            // outside either list does nothing, so calling it while both lists are empty changes
            // nothing.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                if (Coefs != null && index < ExpandedCoefs.Count && index < Coefs.Count && index >= 0)
                {
                    ExpandedCoefs[index].Expanded = !ExpandedCoefs[index].Expanded;

                    if (ExpandedCoefs[index].Expanded)
                    {
                        // Copies made with ToList add or remove the same objects that Coefs holds;
                        // removal relies on the shown group holding those same objects.
                        Coefs[index].ToList().ForEach(i => ExpandedCoefs[index].Add(i));
                    }
                    else
                    {
                        Coefs[index].ToList().ForEach(i => ExpandedCoefs[index].Remove(i));
                    }

                    OnPropertyChanged(nameof(ExpandedCoefs));
                }
            });
        }

        /// <summary>
        /// Runs off the main thread, and every thrown failure, from a network error to a refusal,
        /// shows the same purchase error.
        /// </summary>
        async void PlaceBet()
        {
            try { await Task.Run(async () =>
            {
                // Refused before any request when the cart's combined odds times this rate go
                // above 1000. For example, 40 × 30 = 1200 is refused, while exactly 1000 is
                // allowed.
                if (CacheManager.Cart.Odds * SelectedCoef.rate > 1000)
                {
                    MessageHandler.DisplayErrorDescOnly(AppResources.maxCoefficientReached);
                    return;
                }

                // The bet pointer identifies the coefficient both on the server and in the local
                // cart.
                var pointer = SelectedCoef.betslipInfoFull.big_bet_pointer;

                // Sent together with the language stored in the application properties.
                var pointerObj = new
                {
                    big_bet_pointer = pointer,
                    lang_id = Application.Current.Properties["Language"]
                };
                var body = JsonConvert.SerializeObject(pointerObj);

                var response = await ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.ADD_TO_BETSLIP_URL, HttpMethod.Post, body);

                // The bet goes into the local cart only once the server took it; a refusal or a
                // reply that cannot be read is thrown and reported.
                if (JsonConvert.DeserializeObject<HTTPResponseObjectModel>(response).status != 0)
                    throw new Exception(AppResources.betCantBePurchased);
                CacheManager.Cart.AddToLocalCart(new LocalBet()
                {
                    big_bet_pointer = pointer,
                    eventId = SelectedCoef.betslipInfoFull.eventId
                });
            }); }
            catch (Exception)
            {
                MessageHandler.DisplayErrorDescOnly(AppResources.betCantBePurchased);
            }
        }
        /// <summary>
        /// Removes the last stored SelectedCoef. The local cart entry is removed once the request
        /// returns, whatever its reply says, and only a thrown failure shows the connection error.
        /// </summary>
        async void RemoveBet()
        {
            try { await Task.Run(async () =>
            {
                var pointer = SelectedCoef.betslipInfoFull.big_bet_pointer;

                var pointerObj = new { big_bet_pointer = pointer };
                var body = JsonConvert.SerializeObject(pointerObj);

                var response = await ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.REMOVE_FROM_CART_URL, HttpMethod.Post, body);

                CacheManager.Cart.RemoveFromLocalCart(pointer);
            }); }
            catch (Exception)
            {
                MessageHandler.DisplayErrorDescOnly(AppResources.connectionError);
            }
        }
    }
}
