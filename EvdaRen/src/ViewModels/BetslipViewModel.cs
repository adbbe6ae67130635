/*
 * Keeps a betting cart in step with the server and the UI. RefreshCart loads the cart and then the
 * site's bet limits. The local add/remove methods, erasing, per-bet removal and confirmation
 * change Bets under cartLock and then recompute the combined Odds. Every setter raises
 * PropertyChanged with an empty name, which tells bindings that all properties changed. After most
 * changes the code assigns SelectedViewIndex and BetsAreVisible to themselves, because their
 * setters ignore the value and re-derive their state from the current bet count.
 */
using EvdaRen.Handlers;
using EvdaRen.Models;
using EvdaRen.Resources;
using EvdaRen.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    class BetslipViewModel : System.ComponentModel.INotifyPropertyChanged, IRefreshable
    {
        /// <summary>
        /// Maps a nonzero "status" from a bet placement response to a localized message; a new
        /// dictionary is built on every access. ConfirmBet uses the indexer, so a status missing
        /// here throws KeyNotFoundException and its catch displays that exception's message.
        /// MakeSingleBet uses TryGetValue instead.
        /// </summary>
        public Dictionary<int, string> ErrorCodes => new Dictionary<int, string>()
        {
            {601, AppResources.underMaintenance },
            {602, AppResources.betCantBePurchased },
            {603, AppResources.eventIsOver },
            {604, AppResources.alreadyAdded },
            {605, AppResources.bonusNotFulfilled },
            {999, AppResources.oldMatches },
            {501, AppResources.insufficientFunds }
        };
        /// <summary>
        /// Counter shown alongside the cart. It is set from Bets.Count after server loads and
        /// removals, and stepped by ChangeCounter on local adds and removes.
        /// </summary>
        public int CartCounter
        {
            get { return cartCounter; }
            set { cartCounter = value; OnPropertyChanged(""); }
        }
        /// <summary>
        /// Tab captions; index 0 is the ordinary view and index 1 the express view, matching the
        /// values SelectedViewIndex can take.
        /// </summary>
        public List<string> Tabs => new List<string>
        {
            AppResources.ordinary, AppResources.express
        };

        int selectedViewIndex;
        public int SelectedViewIndex
        {
            get
            {
                return selectedViewIndex;
            }
            // The assigned value is only used when Bets is null. Otherwise the index follows the
            // bet count: 0 or 1 bet selects 0, and 2 or more selects 1. For example, with 3 bets,
            // assigning 0 still yields 1. The update is posted to the main thread, so a read right
            // after the set can still return the old index.
            set
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (Bets != null)
                    {
                        if (Bets.Count > 0)
                        {
                            if (Bets.Count < 2)
                                selectedViewIndex = 0;
                            else if(Bets.Count >= 2)
                                selectedViewIndex = 1;
                        }
                        else
                            selectedViewIndex = 0;
                    }
                    else
                        selectedViewIndex = value;

                    OnPropertyChanged("");
                });
            }
        }

        private readonly object cartLock = new object();
        /// <summary>
        /// The field starts non-null and the private setter ignores null, so through these members
        /// Bets stays non-null.
        /// </summary>
        private ObservableCollection<CartModel.Bet> bets = new ObservableCollection<CartModel.Bet>();
        public ObservableCollection<CartModel.Bet> Bets
        {
            get
            {
                return bets;
            }
            // Swapping in a new collection re-derives the tab index and visibility from its count
            // before notifying.
            private set
            {
                if (value != null)
                {
                    bets = value;
                    SelectedViewIndex = SelectedViewIndex;
                    BetsAreVisible = BetsAreVisible;
                    OnPropertyChanged("");
                }
            }
        }

        bool acceptOddsChanges;
        public bool DoAcceptOddsChanges
        {
            get
            {
                return acceptOddsChanges;
            }
            set
            {
                acceptOddsChanges = value;
                OnPropertyChanged("");
            }
        }
        /// <summary>
        /// Combined rate of all bets, as produced by MultiplyOdds and rounded to two decimals by
        /// callers.
        /// </summary>
        float odds = 0;
        public float Odds
        {
            get
            {
                return odds;
            }
            set
            {
                odds = value;
                OnPropertyChanged("");
            }
        }
        float winSum = 0;
        public float WinSum
        {
            get
            {
                return winSum;
            }
            set
            {
                winSum = value;
                OnPropertyChanged("");
            }
        }
        double minBet = 0;
        public double MinBet
        {
            get
            {
                return minBet;
            }
            set
            {
                minBet = value;
                OnPropertyChanged("");
            }
        }
        float currentBet = 0;
        public float CurrentBet
        {
            get
            {
                return currentBet;
            }
            // The stake recomputes WinSum from the Odds current at that moment; e.g. Odds 2.5 and
            // stake 10 give WinSum 25. Changing Odds later does not update WinSum.
            set
            {
                currentBet = value;
                WinSum = Odds * CurrentBet;
                OnPropertyChanged("");
            }
        }
        double maxBet = 0;
        public double MaxBet
        {
            get
            {
                return maxBet;
            }
            set
            {
                maxBet = value;
                OnPropertyChanged("");
            }
        }
        bool betsAreVisible;
        public bool BetsAreVisible
        {
            get
            {
                return betsAreVisible;
            }
            // The assigned value is ignored: visibility becomes true when the cart holds at least
            // one bet and false when it is empty.
            set
            {
                if (bets != null)
                {
                    if (bets.Count > 0)
                    {
                        betsAreVisible = true;
                    }
                    if(bets.Count == 0)
                    {
                        betsAreVisible = false;
                    }
                    OnPropertyChanged("");
                }
            }
        }
        int lineEvents = 0;
        public int LineEvents
        {
            get
            {
                return lineEvents;
            }
            set
            {
                lineEvents = value;
                OnPropertyChanged("");
            }
        }
        int liveEvents = 0;
        public int LiveEvents
        {
            get
            {
                return liveEvents;
            }
            set
            {
                liveEvents = value;
                OnPropertyChanged("");
            }
        }
        bool isBusy = false;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            private set
            {
                isBusy = value;
                OnPropertyChanged("");
            }
        }

        /// <summary>
        /// Each getter returns a new Command wrapping the private method, so executing it simply
        /// calls that method.
        /// </summary>
        public ICommand RefreshCartCommand { get => new Command(RefreshCart); }
        public ICommand ChangeCounterCommand { get => new Command<bool>(ChangeCounter); }
        public ICommand EraseCartCommand { get => new Command(EraseCart); }
        public ICommand RemoveBetCommand { get => new Command<CartModel.Bet>(RemoveBet); }
        public ICommand ConfirmBetCommand { get => new Command(ConfirmBet); }
        public ICommand MakeSingleBetCommand { get => new Command<CartModel.Bet>(MakeSingleBet); }
        public ICommand RefreshEventsCountCommand { get => new Command(RefreshEventsCount); }

        public float oddsSum = 0;

        int cartCounter = 0;
        /// <summary>
        /// RefreshCart is async void, so the constructor returns before the cart or limits have
        /// arrived.
        /// </summary>
        public BetslipViewModel()
        {
            RefreshCartCommand?.Execute(null);
        }
        private void ChangeCounter(bool increase = true)
        {
            if (increase)
                CartCounter++;
            else
                CartCounter--;
        }

        /// <summary>
        /// Multiplies each bet's rate string, parsed with the invariant culture so "1.50" reads as
        /// 1.5, skipping bets whose rate is null, and caps the result at 1000. Rates "1.50" and
        /// "2.20" give 3.3. An empty cart, or one where every rate is null, returns 1. A rate that
        /// is not a number throws FormatException to the caller. Bets is read by index without
        /// taking cartLock.
        /// </summary>
        private float MultiplyOdds()
        {
            float multipliedOdds = 1;
            if (bets.Count != 0)
            {
                for (int i = 0; i < bets.Count; i++)
                {
                    if (Bets[i].rate == null)
                        continue;

                    multipliedOdds *= float.Parse(Bets[i].rate, CultureInfo.InvariantCulture.NumberFormat);
                }
            }

            if (multipliedOdds > 1000)
                multipliedOdds = 1000;

            return multipliedOdds;
        }

        /// <summary>
        /// Runs two background tasks in turn: first the cart, then the limits. The second runs even
        /// when the first failed, and its error state can replace the first one's.
        /// </summary>
        private async void RefreshCart()
        {
            await Task.Run(async () =>
            {
                try
                {
                    string response = await Handlers.ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.GET_CART_URL, System.Net.Http.HttpMethod.Get);

                    CartModel cartData = JsonConvert.DeserializeObject<CartModel>(response);

                    // The lock covers only swapping in the new collection; the counter and odds
                    // below are derived from it afterwards.
                    lock (cartLock)
                        Bets = new ObservableCollection<CartModel.Bet>(cartData.bets);
                    CartCounter = Bets.Count;
                    Odds = (float)Math.Round(MultiplyOdds(), 2);

                    NavigationHandler.ChangeCurrentViewState(States.Normal);
                }
                catch (Exception e)
                {
                    NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorCartLoadingFailure);
                }
            });
            await Task.Run(async () =>
            {
                try
                {
                    string settings = await Handlers.ApiHandler.Instance.SendAsync(WebSettings.GetMethodUrls.GET_SITE_SETTINGS_URL, System.Net.Http.HttpMethod.Get);
                    JObject result = JObject.Parse(settings);
                    // A nonzero status is turned into an exception, so the catch below shows the
                    // limits error text as a NoData state.
                    if (result.SelectToken("status").Value<int>() != 0)
                    {
                        throw new Exception(AppResources.errorUnableToGetLimitations);
                    }
                    SiteSettings limitations = JsonConvert.DeserializeObject<SiteSettings>(settings);

                    MinBet = Convert.ToDouble(limitations.result.limits.bets.min);
                    MaxBet = Convert.ToDouble(limitations.result.limits.bets.max);
                    // The stake starts at the minimum; through the CurrentBet setter this also
                    // sets WinSum from the Odds computed by the first task.
                    CurrentBet = (float)MinBet;
                    Odds = (float)Math.Round(MultiplyOdds(), 2);
                    if (Odds > 1000)
                        Odds = 1000;
                }
                catch (Exception e)
                {
                    NavigationHandler.ChangeCurrentViewState(States.NoData, e.Message);
                }
                // Placed outside the try, so the tab index is re-derived whether or not the limits
                // loaded.
                SelectedViewIndex = SelectedViewIndex;
            });
        }
        /// <summary>
        /// Runs on the main thread because it shows a dialog and clears the bound collection. After
        /// confirmation, the local cart and all totals are cleared whatever the server answers; a
        /// response other than the text "true" only adds an error message.
        /// </summary>
        private void EraseCart()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool confirmation = await MessageHandler.DisplayConfirmation(AppResources.clearCart, AppResources.confirmCartErasing, AppResources.confirm, AppResources.cancel);
                if (confirmation)
                {
                    string response = await Handlers.ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.ERASE_CART_URL, System.Net.Http.HttpMethod.Post);
                    if (response != true.ToString().ToLower())
                        MessageHandler.DisplayErrorDescOnly(AppResources.couldntEraseCart);
                    lock (cartLock)
                        Bets.Clear();
                    CartCounter = 0;
                    Odds = 0;
                    CurrentBet = 0;
                    WinSum = 0;

                    SelectedViewIndex = SelectedViewIndex;
                    BetsAreVisible = BetsAreVisible;
                }
            });
        }
        /// <summary>
        /// Asks the server to remove the bet, identified by its big_bet_pointer sent as {"id":
        /// pointer}. The response is not inspected: the bet is removed locally in every case, then
        /// the counter, odds, tab index and visibility are recomputed.
        /// </summary>
        private void RemoveBet(CartModel.Bet bet)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                string pointer = bet.betslipInfo.big_bet_pointer;
                var pointerObj = new { id = pointer };
                string body = JsonConvert.SerializeObject(pointerObj);
                string response = await Handlers.ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.REMOVE_FROM_CART_URL, System.Net.Http.HttpMethod.Post, body);
                lock (cartLock)
                    Bets.Remove(bet);
                CartCounter = Bets.Count;
                Odds = (float)Math.Round(MultiplyOdds(), 2);
                if (Odds > 1000)
                    Odds = 1000;
                SelectedViewIndex = SelectedViewIndex;
                BetsAreVisible = BetsAreVisible;
            });
        }
        private void ConfirmBet()
        {
            // A stake is accepted only if it is nonzero and inside [MinBet, MaxBet]. For example,
            // with limits 1 and 500, a stake of 0.5 or 600 is rejected.
            if (CurrentBet != 0 && CurrentBet >= MinBet && CurrentBet <= MaxBet)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // The stake is checked against the cached user balance before the busy
                        // flag is set, so this failure never shows the busy state.
                        if (EvdaRen.Managers.CacheManager.UserData.Balance < CurrentBet)
                            throw new Exception(AppResources.insufficientFunds);

                        IsBusy = true;
                        // When any bet in the cart is live, the request waits five seconds before
                        // it is sent.
                        if (Bets.Any(x => x.betslipInfo.isLive))
                        {
                            await Task.Delay(5000);
                        }
                        var betCodes = Bets.Select(b => b.betslipInfo.big_bet_pointer);

                        // All cart pointers go in one request. The float stake is cast to short
                        // for both amount arguments, which truncates the fraction: 12.7 is sent as
                        // 12.
                        PlaceBetRequestModel requestData = new PlaceBetRequestModel(betCodes.ToArray(), (short)(CurrentBet), (short)(CurrentBet), true, true, -1);

                        string request = JsonConvert.SerializeObject(requestData);
                        string response = await Handlers.ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.CONFIRM_BET_URL, System.Net.Http.HttpMethod.Post, request);

                        JObject result = JObject.Parse(response);
                        // On a nonzero status the cart is left as it was, and the message is
                        // looked up in ErrorCodes.
                        if (result.SelectToken("status").Value<int>() != 0)
                        {
                            IsBusy = false;
                            throw new Exception(ErrorCodes[result.SelectToken("status").Value<int>()]);
                        }

                        // Only after a zero status is the local cart cleared and all totals reset.
                        lock (cartLock)
                            Bets.Clear();
                        CartCounter = 0;
                        Odds = 0;
                        CurrentBet = 0;
                        WinSum = 0;

                        MessageHandler.DisplayToast(AppResources.cartBetsConfirmedInfo);

                        SelectedViewIndex = SelectedViewIndex;
                        BetsAreVisible = BetsAreVisible;
                        IsBusy = false;
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        MessageHandler.DisplayErrorDescOnly(ex.Message);
                    }
                });
            }
            else
            {
                MessageHandler.DisplayErrorDescOnly(AppResources.enterAValidBet);
            }
        }
        /// <summary>
        /// Places a bet on one cart entry alone, without touching the cart. The dialog, the request
        /// and the IsBusy updates all run inside a thread-pool task. Because that task is awaited,
        /// its exceptions reach the outer catch.
        /// </summary>
        private async void MakeSingleBet(CartModel.Bet bet)
        {
            try { await Task.Run(async () =>
            {
                bool confirmation = await MessageHandler.DisplayConfirmation(AppResources.confirmBet, AppResources.confirmSingleBetQuestion, AppResources.confirm, AppResources.cancel);
                if (confirmation)
                {
                    IsBusy = true;
                    var betCodes = new[] { bet.betslipInfo.big_bet_pointer };
                    // The stake is CurrentBet, or MinBet when CurrentBet is 0, truncated to short.
                    // For example, a stake of 0 with MinBet 5.5 sends 5.
                    PlaceBetRequestModel requestData = new PlaceBetRequestModel(betCodes, (short)(CurrentBet != 0 ? CurrentBet : MinBet), (short)(CurrentBet != 0 ? CurrentBet : MinBet), true, true, -1);

                    string request = JsonConvert.SerializeObject(requestData);
                    string response = await Handlers.ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.CONFIRM_BET_URL, System.Net.Http.HttpMethod.Post, request);

                    JObject result = JObject.Parse(response);
                    if (result.SelectToken("status").Value<int>() != 0)
                    {
                        string errorMessage = "";
                        // For a status not in ErrorCodes, TryGetValue sets errorMessage to null,
                        // and that null is what gets displayed.
                        ErrorCodes.TryGetValue(result.SelectToken("status").Value<int>(), out errorMessage);
                        MessageHandler.DisplayErrorDescOnly(errorMessage);
                    }
                    else
                    {
                        MessageHandler.DisplayInfo(AppResources.cartEntity, AppResources.cartBetsConfirmedInfo);
                    }
                    IsBusy = false;
                }
            }); }
            catch (Exception ex)
            {
                IsBusy = false;
                MessageHandler.DisplayErrorDescOnly(ex.Message);
            }
        }
        /// <summary>
        /// Requests the line count and then the live count, both for the language stored in the
        /// application properties. Both responses are parsed before either count is set. Every
        /// failure, including a missing "Language" property, is swallowed, so the counts keep their
        /// previous values.
        /// </summary>
        private void RefreshEventsCount()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    string lineData = await Handlers.ApiHandler.Instance.SendAsync(string.Format(WebSettings.GetMethodUrls.GET_LINE_EVENTS_COUNT_URL, Application.Current.Properties["Language"]), System.Net.Http.HttpMethod.Get);
                    string liveData = await Handlers.ApiHandler.Instance.SendAsync(string.Format(WebSettings.GetMethodUrls.GET_LIVE_EVENTS_COUNT_URL, Application.Current.Properties["Language"]), System.Net.Http.HttpMethod.Get);

                    EventCounter lineCounterData = JsonConvert.DeserializeObject<EventCounter>(lineData);
                    EventCounter liveCounterData = JsonConvert.DeserializeObject<EventCounter>(liveData);

                    LineEvents = lineCounterData.dataCount;
                    LiveEvents = liveCounterData.dataCount;
                }
                catch (Exception e)
                {
                }
            });
        }

        /// <summary>
        /// Implements IRefreshable; the arguments are ignored, and both the cart and the event
        /// counts are reloaded.
        /// </summary>
        public void RefreshData(params object[] data)
        {
            RefreshCartCommand?.Execute(null);
            RefreshEventsCountCommand?.Execute(null);
        }

        /// <summary>
        /// Bets are matched by event id compared as strings. A new event is added and the counter
        /// is incremented. A bet for an event already in the cart replaces the old entry, which
        /// moves to the end, and the counter is left unchanged. New entries carry no rate, so
        /// MultiplyOdds skips them and Odds stays as before until the next server refresh.
        /// </summary>
        public void AddToLocalCart(LocalBet bet)
        {
            lock (cartLock)
            {
                var alreadyInCart = Bets.Select(x => x?.betslipInfo?.eventId).Contains(bet?.eventId.ToString());

                // If bet not exists in cart add it, otherwise update its data
                if (!alreadyInCart)
                {
                    var cartBet = new CartModel.Bet
                    {
                        betslipInfo = new CartModel.Bet.BetslipInfo
                        {
                            big_bet_pointer = bet.big_bet_pointer,
                            eventId = bet.eventId.ToString()
                        }
                    };

                    Bets.Add(cartBet);
                    ChangeCounterCommand?.Execute(true);
                }
                else
                {
                    // Takes the first entry for this event; only that one is replaced.
                    var existingBet = Bets.Where(i => i.betslipInfo.eventId == bet.eventId.ToString()).FirstOrDefault();
                    Bets.Remove(existingBet);
                    var cartBet = new CartModel.Bet
                    {
                        betslipInfo = new CartModel.Bet.BetslipInfo
                        {
                            big_bet_pointer = bet.big_bet_pointer,
                            eventId = bet.eventId.ToString()
                        }
                    };

                    Bets.Add(cartBet);
                }
            }
            Odds = (float)Math.Round(MultiplyOdds(), 2);
            SelectedViewIndex = SelectedViewIndex;
            BetsAreVisible = BetsAreVisible;
        }

        /// <summary>
        /// Removes only the first bet whose pointer matches, and decrements the counter only when
        /// one was found. Odds, tab index and visibility are recomputed in both cases.
        /// </summary>
        public void RemoveFromLocalCart(string pointer)
        {
            lock (cartLock)
            {
                var existingBet = Bets.Where(i => i.betslipInfo.big_bet_pointer == pointer).FirstOrDefault();
                if (existingBet != null)
                {
                    Bets.Remove(existingBet);
                    ChangeCounterCommand?.Execute(false);
                }
            }
            Odds = (float)Math.Round(MultiplyOdds(), 2);
            SelectedViewIndex = SelectedViewIndex;
            BetsAreVisible = BetsAreVisible;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every call in this class passes the default empty name, which bindings treat as all
        /// properties having changed.
        /// </summary>
        private void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
