/*
 * Loads the matches of one sport, country and tournament, turns each into a row holding its three
 * quick-pick coefficients, and lets the user toggle those picks in and out of the bet slip. The
 * constructor builds the request URL and registers RefreshCollection with TaskManager, and
 * RefreshCollection fills MatchesGroups and sets the view state. A tapped coefficient goes to
 * DetermineAction, which updates the row's SelectedCoefIndex and Toggled and then calls
 * PlaceQuickCoef or RemoveQuickCoef. Those two methods call the server and keep CacheManager.Cart
 * in step, and a failed placement runs DetermineAction again to undo the row.
 */
using EvdaRen.Handlers;
using EvdaRen.Helpers;
using EvdaRen.Managers;
using EvdaRen.Models;
using EvdaRen.Resources;
using EvdaRen.Settings;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    class LineMatchesDataViewModel : AbstractLineDataViewModel<MatchesItemModel>
    {
        public ItemsToLineMatches SportCountryAndTournamentSelectedItem { get; set; }
        public override uint RefreshCollectionTaskID { get; set; }

        private ObservableCollection<MatchesItemModel> matchesGroups;
        /// <summary>
        /// Replacing the collection raises a change with an empty name, which asks bindings to
        /// reread every property, so a refresh shows the new rows at once.
        /// </summary>
        public ObservableCollection<MatchesItemModel> MatchesGroups
        {
            get => matchesGroups;
            set
            {
                matchesGroups = value;
                OnPropertyChanged(string.Empty);
            }
        }
        /// <summary>
        /// The getter always returns null, so the list never keeps a selection. Setting a match
        /// opens LineBetPlaceView with that match, and the empty-name notice makes bindings read
        /// null back so the same row can be tapped again.
        /// </summary>
        public override MatchesItemModel SelectedItem
        {
            get => null;
            set
            {
                if (value != null && value is MatchesItemModel info)
                {
                    NavigationHandler.NavigateToView(typeof(Views.LineBetPlaceView), true, false, null, null, value);
                    OnPropertyChanged(string.Empty);
                }
            }
        }
        private MatchesItemModel LastMatch { get; set; }

        /// <summary>
        /// Only an ItemsToLineMatches sets Url and registers the refresh; any other argument leaves
        /// both undone. For sport 5, country 3 and tourney 12 the appended text is
        /// "sport5/country3/tourney12", and string.Format then fills a {0} placeholder with the
        /// stored language.
        /// </summary>
        public LineMatchesDataViewModel(object item)
        {
            if (item is ItemsToLineMatches info)
            {
                Url = string.Format(WebSettings.DordanexBetsSystemUrls.MATCHES_ITEMS_URL + "sport" 
                    + info.sportID + "/country" + info.countryID + "/tourney" + info.tourneyID, 
                    Application.Current.Properties["Language"]);

                SportCountryAndTournamentSelectedItem = item as ItemsToLineMatches;
                RefreshCollectionTaskID = TaskManager.Instance.RegisterTask(RefreshCollection, true, false, false);
            }            
        }
        public override ICommand RefreshCollectionCommand
        {
            get
            {
                return new Command(() =>
                {
                    RefreshCollection();
                });
            }
        }
        public ICommand PlaceQuickCoefCommand
        {
            get
            {
                return new Command<FullEventItemModel.Coefficient>((fullCoef) =>
                {
                    PlaceQuickCoef(fullCoef);
                });
            }
        }
        public ICommand RemoveQuickCoefCommand
        {
            get
            {
                return new Command<FullEventItemModel.Coefficient>((fullCoef) =>
                {
                    RemoveQuickCoef(fullCoef);
                });
            }
        }
        public ICommand NavigateMatchCommand
        {
            get
            {
                return new Command<MatchesItemModel>((item) =>
                {
                    NavigateMatch(item);
                });
            }
        }
        public ICommand DetermineActionCommand
        {
            get
            {
                return new Command<FullEventItemModel.Coefficient>((item) =>
                {
                    DetermineAction(item);
                });
            }
        }
        /// <summary>
        /// The fetch runs on a worker task, and any exception from the request or from parsing sets
        /// NoData with the load error. A null result sets EmptyList, while a JSON "[]" gives an
        /// empty list and so takes the Normal path with no rows.
        /// </summary>
        private async void RefreshCollection()
        {
            await Task.Run(async () =>
            {
                try
                {
                    var matchesListResult = await ApiHandler.Instance.SendAsync(Url, HttpMethod.Get);
                    var matchesList = JsonConvert.DeserializeObject<List<FullEventItemModel>>(matchesListResult);
                    if (matchesList != null)
                    {
                        // Keeps only the coefficients of group 1 and groups them under the owning
                        // match's ID, so each match yields at most one group. Each slot below
                        // finds that group and the coefficient with its own ID, and a missing one
                        // becomes a blank Coefficient, so no slot is null. Example: group-1 IDs
                        // "111" and "113" fill first_team and second_team and leave draw blank.
                        var match1x2Data = matchesList.SelectMany(it => it.coefs
                            .Where(cg => cg.ocGroupID == 1).GroupBy(i => it.ID));
                        // Every refresh builds new rows with no pick marked (index -1, not
                        // toggled), so earlier row marks are dropped.
                        MatchesGroups = new ObservableCollection<MatchesItemModel>(matchesList.Select(match => new MatchesItemModel()
                        {
                            ID = match.ID,
                            eventDate = match.eventDate,
                            teams = match.teams,
                            scores = match.scores,
                            time = match.time,
                            period = match.period,
                            period_name = match.period_name,
                            first_team = match1x2Data.Where(x => x.Key == match.ID).Select(item => 
                                item.Where(coef => coef.ID == "111").FirstOrDefault()).FirstOrDefault() ?? new FullEventItemModel.Coefficient(),
                            draw = match1x2Data.Where(x => x.Key == match.ID).Select(item => 
                                item.Where(coef => coef.ID == "112").FirstOrDefault()).FirstOrDefault() ?? new FullEventItemModel.Coefficient(),
                            second_team = match1x2Data.Where(x => x.Key == match.ID).Select(item => 
                                item.Where(coef => coef.ID == "113").FirstOrDefault()).FirstOrDefault() ?? new FullEventItemModel.Coefficient(),
                            SelectedCoefIndex = -1,
                            Toggled = false
                        }));
                        NavigationHandler.ChangeCurrentViewState(States.Normal, null);
                    }
                    else
                    {
                        NavigationHandler.ChangeCurrentViewState(States.EmptyList, null);
                    }
                }
                catch
                {
                    NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorUnableToLoadMatches);
                }
            });
        }
        /// <summary>
        /// Works as a toggle over the row's three slots. The tapped coefficient's big_bet_pointer
        /// is compared with each slot's to give index 0, 1 or 2, or -1 if none matches.
        /// Coefficients without betslipInfoFull are ignored.
        /// </summary>
        private async void DetermineAction(FullEventItemModel.Coefficient coef)
        {
            if (coef.betslipInfoFull != null)
            {
                await Task.Run(() =>
                {
                    int tappedCoefIndex = -1;
                    LastMatch = MatchesGroups.Where(
                        x => x.ID == coef.betslipInfoFull.eventId).FirstOrDefault();

                    if (LastMatch.first_team?.betslipInfoFull?.big_bet_pointer == coef.betslipInfoFull.big_bet_pointer)
                        tappedCoefIndex = 0;
                    if (LastMatch.draw?.betslipInfoFull?.big_bet_pointer == coef.betslipInfoFull.big_bet_pointer)
                        tappedCoefIndex = 1;
                    if (LastMatch.second_team?.betslipInfoFull?.big_bet_pointer == coef.betslipInfoFull.big_bet_pointer)
                        tappedCoefIndex = 2;

                    // Example: with the row at -1, tapping draw gives 1, so the row becomes 1 and
                    // the draw is placed. Tapping draw again finds 1 toggled, so it is removed and
                    // the row goes back to -1. Moving from draw to first team marks 0 and places
                    // it without removing the draw here.
                    if (LastMatch.SelectedCoefIndex != tappedCoefIndex)
                    {
                        LastMatch.SelectedCoefIndex = tappedCoefIndex;
                        LastMatch.Toggled = true;

                        PlaceQuickCoefCommand?.Execute(coef);
                    }
                    else
                    {
                        if (LastMatch.Toggled)
                        {
                            LastMatch.Toggled = false;

                            RemoveQuickCoefCommand?.Execute(coef);
                            LastMatch.SelectedCoefIndex = -1;
                        }
                        else
                        {
                            LastMatch.Toggled = true;

                            PlaceQuickCoefCommand?.Execute(coef);
                        }
                    }
                });
            }
        }
        /// <summary>
        /// On a refusal or failure the row is already marked and toggled. Running DetermineAction
        /// with the same coefficient therefore takes its remove branch, which clears the mark,
        /// resets the index to -1 and sends a removal through RemoveQuickCoef.
        /// </summary>
        private async void PlaceQuickCoef(FullEventItemModel.Coefficient coef)
        {
            try { await Task.Run(async () =>
            {
                // Caps the combined odds. With cart odds 250 and rate 4.5 the product is 1125,
                // which exceeds 1000, so the pick is refused and rolled back before any request.
                // With cart odds 200 the product is 900, which passes.
                if (CacheManager.Cart.Odds * coef.rate > 1000)
                {
                    MessageHandler.DisplayErrorDescOnly(AppResources.maxCoefficientReached);

                    DetermineActionCommand?.Execute(coef);

                    return;
                }

                var pointer = coef.betslipInfoFull.big_bet_pointer;
                var pointerObj = new { bigBetPointer = pointer, LanguageCode = Application.Current.Properties["Language"] };
                var body = JsonConvert.SerializeObject(pointerObj);                
                var response = await ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.ADD_TO_BETSLIP_URL, HttpMethod.Post, body);
                // The pick goes into the local cart only once the server took it; a refusal or a
                // reply that cannot be read is thrown and reported.
                if (JsonConvert.DeserializeObject<HTTPResponseObjectModel>(response).status != 0)
                    throw new Exception(AppResources.betCantBePurchased);
                CacheManager.Cart.AddToLocalCart(new LocalBet() { big_bet_pointer = pointer, eventId = coef.betslipInfoFull.eventId });
            }); }
            catch (Exception)
            {
                MessageHandler.DisplayErrorDescOnly(AppResources.betCantBePurchased);
                // As with a refused pick above, the toggle runs again to flip the match back.
                DetermineActionCommand?.Execute(coef);
            }
        }
        /// <summary>
        /// The reply to the removal request is not read: once the call returns, the pick leaves the
        /// local cart. Only an exception shows the connection error, and then the local cart keeps
        /// the pick while the row stays unmarked.
        /// </summary>
        private async void RemoveQuickCoef(FullEventItemModel.Coefficient coef)
        {
            try { await Task.Run(async () =>
            {
                var pointer = coef.betslipInfoFull.big_bet_pointer;
                var pointerObj = new { bigBetPointer = pointer };
                var body = JsonConvert.SerializeObject(pointerObj);                
                var response = await ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.REMOVE_FROM_CART_URL, HttpMethod.Post, body);
                CacheManager.Cart.RemoveFromLocalCart(pointer);
            }); }
            catch (Exception)
            {
                MessageHandler.DisplayErrorDescOnly(AppResources.connectionError);
            }
        }
        /// <summary>
        /// Goes through the SelectedItem setter, so this command opens LineBetPlaceView exactly as
        /// a list selection does.
        /// </summary>
        private void NavigateMatch(MatchesItemModel match)
        {
            SelectedItem = match;
        }
    }
}
