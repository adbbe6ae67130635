/*
 * Shows the live events of one sport as tournament groups of rows and keeps each row's quick-bet
 * selection in step with the bet cart. RefreshCollection builds MatchesGroups from Source for the
 * sport given to the constructor, and each row gets first_team, draw and second_team coefficients.
 * A tap on a coefficient goes to DetermineAction, which sets the row's new selection and then
 * calls PlaceQuickCoef or RemoveQuickCoef. Those two call the server through ApiHandler and update
 * CacheManager.Cart, and a failed placement calls DetermineAction again so the row goes back to no
 * selection. Tapping a row itself opens LiveBetPlaceView for that match.
 */
using EvdaRen.Models;
using EvdaRen.Handlers;
using EvdaRen.Views;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.Linq;
using System.Net.Http;
using EvdaRen.Resources;
using System.Threading.Tasks;
using System;
using EvdaRen.Managers;
using EvdaRen.Settings;
using static EvdaRen.Models.FullEventItemModel;
using static EvdaRen.Models.LiveDataModel;

namespace EvdaRen.ViewModels
{
    class LiveEventsViewModel : AbstractLiveDataViewModel<MatchesItemModel>
    {

        private SportItemModel currentSport;
        private ObservableCollection<MatchesGroup> matchesGroups;

        /// <summary>
        /// The sport whose events are listed; RefreshCollection keeps only events whose sportID
        /// equals its ID. Raising OnPropertyChanged with an empty name tells bindings that every
        /// property may have changed.
        /// </summary>
        public SportItemModel CurrentItem
        {
            get => currentSport;
            set
            {
                currentSport = value;
                OnPropertyChanged(string.Empty);
            }
        }

        public ObservableCollection<MatchesGroup> MatchesGroups
        {
            get => matchesGroups;
            set
            {
                matchesGroups = value;
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// The getter always returns null, so the OnPropertyChanged call after navigation makes a
        /// bound list read null back and drop its selection. A non-null match opens
        /// LiveBetPlaceView with that match, and null is ignored.
        /// </summary>
        public override MatchesItemModel SelectedItem
        {
            get => null;
            set
            {
                if (value == null)
                    return;
                else if (value != null)
                {
                    NavigationHandler.NavigateToView(typeof(LiveBetPlaceView), true, false, null, null, value);
                    OnPropertyChanged(string.Empty);
                }
            }
        }

        /// <summary>
        /// Only a SportItemModel is kept. Any other argument leaves CurrentItem null, so
        /// RefreshCollection throws on CurrentItem.ID and shows NoData.
        /// </summary>
        public LiveEventsViewModel(object item)
        {
            if (item is SportItemModel)
            {
                CurrentItem = item as SportItemModel;
            }
        }

        /// <summary>
        /// Each read of this and the command properties below builds a new Command around the
        /// matching method.
        /// </summary>
        public override System.Windows.Input.ICommand DisplayCollectionCommand
        {
            get => new Command(RefreshCollection);
        }

        public ICommand PlaceQuickCoefCommand
        {
            get => new Command<FullEventItemModel.Coefficient>(PlaceQuickCoef);
        }

        public ICommand RemoveQuickCoefCommand
        {
            get => new Command<FullEventItemModel.Coefficient>(RemoveQuickCoef);
        }

        public ICommand NavigateMatchCommand
        {
            get => new Command<MatchesItemModel>(NavigateMatch);
        }

        public ICommand DetermineActionCommand
        {
            get => new Command<FullEventItemModel.Coefficient>(DetermineAction);
        }

        /// <summary>
        /// Toggles the row that owns coef, found by matching the row ID to betslipInfoFull.eventId.
        /// index is 0, 1 or 2 when coef's big_bet_pointer equals that of first_team, draw or
        /// second_team, and -1 otherwise. Example: a row at -1 gets a draw tap, so index 1 differs,
        /// the row becomes 1 and Toggled, and the draw is placed. A second draw tap finds 1 again
        /// with Toggled set, so the draw is removed and the row returns to -1. A coefficient
        /// without betslipInfoFull does nothing.
        /// </summary>
        async void DetermineAction(FullEventItemModel.Coefficient coef)
        {
            if (coef.betslipInfoFull == null)
                return;

            await Task.Run(() =>
            {

                var index = -1;

                bool found = false;

                // found ends the outer loop once the event is found. The inner break only leaves
                // the tournament being scanned.
                for (int i = 0; i < MatchesGroups.Count && !found; i++)
                {
                    for (int j = 0; j < MatchesGroups[i].Count; j++)
                    {
                        if (MatchesGroups[i][j].ID == coef.betslipInfoFull.eventId)
                        {
                            var matchesItem = MatchesGroups[i][j];

                            if (matchesItem.first_team?.betslipInfoFull?.big_bet_pointer == coef.betslipInfoFull.big_bet_pointer)
                                index = 0;
                            if (matchesItem.draw?.betslipInfoFull?.big_bet_pointer == coef.betslipInfoFull.big_bet_pointer)
                                index = 1;
                            if (matchesItem.second_team?.betslipInfoFull?.big_bet_pointer == coef.betslipInfoFull.big_bet_pointer)
                                index = 2;

                            // A coefficient other than the stored one switches the row's selection
                            // and places the new coefficient.
                            if (matchesItem.SelectedCoefIndex != index)
                            {
                                matchesItem.SelectedCoefIndex = index;
                                matchesItem.Toggled = true;
                                PlaceQuickCoefCommand?.Execute(coef);

                            }
                            else
                            {
                                // The same coefficient again: a toggled pick is taken back and the
                                // row cleared, while an untoggled one is placed again.
                                if (matchesItem.Toggled)
                                {
                                    matchesItem.Toggled = false;
                                    RemoveQuickCoefCommand?.Execute(coef);
                                    matchesItem.SelectedCoefIndex = -1;
                                }
                                else
                                {
                                    matchesItem.Toggled = true;
                                    PlaceQuickCoefCommand?.Execute(coef);
                                }
                            }

                            found = true;
                            break;
                        }
                    }
                }
            });

        }

        /// <summary>
        /// Rebuilds MatchesGroups with one MatchesGroup per tourneyName among the current sport's
        /// events. A null Source shows EmptyList, any exception while building shows NoData, and
        /// success shows Normal.
        /// </summary>
        void RefreshCollection()
        {
            try
            {
                if(Source == null)
                {
                    NavigationHandler.ChangeCurrentViewState(States.EmptyList);
                    return;
                }

                var items = Source.LEvents.
                                    Where(x => x.sportID == CurrentItem.ID).
                                    GroupBy(it => it.tourneyName);

                // For each event, its coefficients with ocGroupID 1 form one group keyed by that
                // event's ID. An event with no such coefficient has no group here.
                var match1x2Data = items.SelectMany(x => x.SelectMany(it => it.coefs.Where(cg => cg.ocGroupID == 1)
                                        .GroupBy(i => it.ID)));

                // The LINQ queries above are deferred, so they actually run here inside the try.
                // In each row, first_team, draw and second_team take the coefficients with IDs
                // "111", "112" and "113" from the event's group. A missing one becomes an empty
                // Coefficient, so DetermineAction's null-conditional reads still meet an object.
                // Every row starts at SelectedCoefIndex -1 and untoggled.
                MatchesGroups = new ObservableCollection<MatchesGroup>(items.
                    Select(i => new MatchesGroup(i.Key, new ObservableCollection<MatchesItemModel>
                        (items.Where(it => it.Key == i.Key).SelectMany(
                                it => it.Select(match =>

                                    new MatchesItemModel
                                    {
                                        ID = match.ID,
                                        eventDate = match.eventDate,
                                        teams = match.teams,
                                        scores = match.scores,
                                        time = match.time,
                                        period = match.period,
                                        period_name = match.period_name,
                                        first_team = match1x2Data.Where(x => x.Key == match.ID).
                                            Select(item => item.Where(coef => coef.ID == "111").FirstOrDefault()).
                                            FirstOrDefault() ?? new FullEventItemModel.Coefficient(),
                                        draw = match1x2Data.Where(x => x.Key == match.ID).
                                            Select(item => item.Where(coef => coef.ID == "112").FirstOrDefault()).FirstOrDefault() ?? new FullEventItemModel.Coefficient(),
                                        second_team = match1x2Data.Where(x => x.Key == match.ID).
                                            Select(item => item.Where(coef => coef.ID == "113").FirstOrDefault()).FirstOrDefault() ?? new FullEventItemModel.Coefficient(),
                                        SelectedCoefIndex = -1,
                                        Toggled = false
                                    }))))));
                NavigationHandler.ChangeCurrentViewState(States.Normal);
            }
            catch
            {
                NavigationHandler.ChangeCurrentViewState(States.NoData);
            }
        }

        /// <summary>
        /// Adds coef to the bet cart, on the server first and then locally. When the cart's Odds
        /// times coef.rate exceeds 1000, nothing is sent: for Odds 400, a rate of 2.6 gives 1040
        /// and is refused, while a rate of 2.5 gives exactly 1000 and passes.
        /// </summary>
        async void PlaceQuickCoef(FullEventItemModel.Coefficient coef)
        {
            try { await Task.Run(async () =>
            {
                if (CacheManager.Cart.Odds * coef.rate > 1000)
                {
                    MessageHandler.DisplayErrorDescOnly(AppResources.maxCoefficientReached);
                    // DetermineAction already left this row Toggled at this index, so this call
                    // takes its remove branch. That resets the row to -1 and runs RemoveQuickCoef
                    // for the pick.
                    DetermineActionCommand?.Execute(coef);
                    return;
                }

                var pointer = coef.betslipInfoFull.big_bet_pointer;
                // The body carries the pointer as sGUID along with the stored Language property.
                // If that key is absent from Application.Current.Properties, the lookup throws and
                // the catch below runs.
                var pointerObj = new
                {
                    sGUID = pointer,
                    Lng = Application.Current.Properties["Language"]
                };

                var body = JsonConvert.SerializeObject(pointerObj);
                var response = await ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.ADD_TO_BETSLIP_URL, HttpMethod.Post, body);

                // The pick goes into the local cart only once the server took it; a refusal or a
                // reply that cannot be read is thrown and reported.
                if (JsonConvert.DeserializeObject<HTTPResponseObjectModel>(response).status != 0)
                    throw new Exception(AppResources.betCantBePurchased);
                CacheManager.Cart.AddToLocalCart(new LocalBet
                {
                    big_bet_pointer = pointer,
                    eventId = coef.betslipInfoFull.eventId
                });
            }); }
            catch (Exception)
            {
                MessageHandler.DisplayErrorDescOnly(AppResources.betCantBePurchased);
                // As with a refused pick above, DetermineAction runs again to clear the row.
                DetermineActionCommand?.Execute(coef);
            }

        }

        /// <summary>
        /// Removes coef from the cart on the server, then from CacheManager.Cart. An exception
        /// while building the body or from SendAsync skips the local removal and shows
        /// connectionError instead.
        /// </summary>
        async void RemoveQuickCoef(FullEventItemModel.Coefficient coef)
        {
            try { await Task.Run(async () =>
            {
                var pointer = coef.betslipInfoFull.big_bet_pointer;
                var pointerObj = new
                {
                    sGUID = pointer
                };
                var body = JsonConvert.SerializeObject(pointerObj);
                string response = await ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.REMOVE_FROM_CART_URL, HttpMethod.Post, body);
                // The local cart drops the pick whatever the response is.
                CacheManager.Cart.RemoveFromLocalCart(pointer);
            }); }
            catch (Exception)
            {
                MessageHandler.DisplayErrorDescOnly(AppResources.connectionError);
            }
        }

        /// <summary>
        /// Goes through the SelectedItem setter, so a tapped match opens LiveBetPlaceView.
        /// </summary>
        void NavigateMatch(MatchesItemModel match)
        {
            SelectedItem = match;
        }

    }
}
