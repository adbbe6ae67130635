using EvdaRen.Handlers;
using EvdaRen.Models;
using EvdaRen.Resources;
using EvdaRen.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    internal class BetsHistoryViewModel : INotifyPropertyChanged, IRefreshable
    {
        //The first set of each date does not send a request; the page picker sets no page before the user picks one
        //Every later set sends the request automatically
        bool endDateFirstSet = true;
        bool beginDateFirstSet = true;
        bool pagesFirstSet = false;
        bool pagesFirstAddition = true;

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The bets with having top line and events
        /// </summary>
        ObservableCollection<BetsHistoryEventGroup> bets;
        public ObservableCollection<BetsHistoryEventGroup> Bets
        {
            get => bets;
            set
            {
                bets = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The bets with line and all events that can be shown
        /// </summary>
        ObservableCollection<BetsHistoryEventGroup> expandedBets;
        public ObservableCollection<BetsHistoryEventGroup> ExpandedBets
        {
            get => expandedBets;
            set
            {
                expandedBets = value;
                OnPropertyChanged();
            }
        }

        //Selected end date to show the last date
        DateTime endDate = DateTime.UtcNow;
        public DateTime SelectedEndDate
        {
            get => endDate;
            set
            {
                endDate = value;
                if (!endDateFirstSet)
                    RefreshBetsHistoryCommand?.Execute(null);
                else
                    endDateFirstSet = false;

                OnPropertyChanged();
            }
        }

        //Selected begin date to show the first date
        DateTime beginDate = new DateTime(2018, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);
        public DateTime SelectedBeginDate
        {
            get => beginDate;
            set
            {
                beginDate = value;
                if (!beginDateFirstSet)
                    RefreshBetsHistoryCommand?.Execute(null);
                else
                    beginDateFirstSet = false;

                OnPropertyChanged();
            }
        }

        //Current date for real time
        DateTime currentDate = DateTime.UtcNow + TimeSpan.FromHours(1);
        public DateTime CurrentDate
        {
            get => currentDate;
            set
            {
                currentDate = value;
                OnPropertyChanged();
            }
        }

        //Current page model
        short currentPage = 0;
        short betCount;
        public short CurrentPage
        {
            get => currentPage;
            set
            {
                // Page changes are serialized on one lock object, which exists before the page list.
                lock (pagesLock)
                {
                    currentPage = value;
                    if (!pagesFirstSet)
                        RefreshBetsHistoryCommand?.Execute(null);
                    else
                        pagesFirstSet = false;

                    OnPropertyChanged();
                }
            }
        }

        readonly object pagesLock = new object();

        //Count of pages to show a history
        ObservableCollection<short> pagesList;
        public ObservableCollection<short> PagesList
        {
            get => pagesList;
            set
            {
                pagesList = value;
                OnPropertyChanged();
            }
        }

        //Count of bets to show. If you want to change it, you should also change count of pages on server
        short showOnPage = 10;

        public BetsHistoryViewModel()
        {
            // The command getter builds a new Command, so this always starts a load at
            // construction.
            RefreshBetsHistoryCommand?.Execute(null);
        }

        bool isBusy = false;

        /// <summary>
        /// Every read returns a new Command instance.
        /// </summary>
        public ICommand RefreshBetsHistoryCommand => new Command(RefreshBetsHistory);
        /// <summary>Lets one refresh at a time rebuild Bets and ExpandedBets.</summary>
        readonly System.Threading.SemaphoreSlim refreshGate = new System.Threading.SemaphoreSlim(1, 1);
        ///<summary> Command to expand or close the list </summary>
        public ICommand ShowOrHideCommand => new Command<BetsHistoryEventGroup>(ShowOrHide);

        /// <summary>
        /// Collecting and showing our information
        /// </summary>
        async void RefreshBetsHistory()
        {
            // The load runs off the UI thread. Only the expand and collapse work is marshalled
            // back in ShowOrHideGroup. A refresh started meanwhile waits for this one to finish.
            await refreshGate.WaitAsync();
            try { await System.Threading.Tasks.Task.Run(async () =>
            {
                IsBusy = true;

                // The two loads run one after the other. Recent bets come first, so they take the
                // lowest indexes.
                var newBets = await RefreshNewHistory();
                var oldBets = await RefreshOldHistory();

                Bets = new ObservableCollection<BetsHistoryEventGroup>();
                ExpandedBets = new ObservableCollection<BetsHistoryEventGroup>();
                if (newBets != null)
                {
                    Bets = new ObservableCollection<BetsHistoryEventGroup>(Bets.Concat(newBets
                        .Where(it => it.countEvents > 0)
                        .Select(i => new BetsHistoryEventGroup(i.id, new ObservableCollection<BetsHistoryModel.EventHistoryModel>(i.events), i.date, i.status, i.amountIn, i.amountOut, i.coef, i.type, i.countEvents, i.betCode, false, false))));

                    // This uses the same filter and order as Bets, so index i names the same bet
                    // in both lists. ShowOrHideGroup relies on that. The groups start with no
                    // events, and the events are copied in from Bets when a group expands.
                    ExpandedBets = new ObservableCollection<BetsHistoryEventGroup>(ExpandedBets.Concat(newBets
                        .Where(it => it.countEvents > 0)
                        .Select(i => new BetsHistoryEventGroup(i.id, new ObservableCollection<BetsHistoryModel.EventHistoryModel>(), i.date, i.status, i.amountIn, i.amountOut, i.coef, i.type, i.countEvents, i.betCode, false, false))));
                }
                if (oldBets != null)
                {
                    // Archived bets carry no events, an empty bet code and a null type. They are
                    // appended after the recent ones, and the final flag is true only for them.
                    Bets = new ObservableCollection<BetsHistoryEventGroup>(Bets.Concat(oldBets
                        .Where(it => it.countEvents > 0)
                        .Select(old => new BetsHistoryEventGroup(old.id, new ObservableCollection<BetsHistoryModel.EventHistoryModel>(), old.date, old.status, old.amountIn, old.amountOut, old.coef, null, old.countEvents, "", false, true))));
                    ExpandedBets = new ObservableCollection<BetsHistoryEventGroup>(ExpandedBets.Concat(oldBets
                        .Where(it => it.countEvents > 0)
                        .Select(old => new BetsHistoryEventGroup(old.id, new ObservableCollection<BetsHistoryModel.EventHistoryModel>(), old.date, old.status, old.amountIn, old.amountOut, old.coef, null, old.countEvents, "", false, true))));
                }

                //Expand the first bets
                ShowOrHideGroup(0);
                ShowOrHideGroup(1);
                ShowOrHideGroup(2);

                // The view is set back to Normal after the loads, unless both failed or the recent
                // one failed with no archived bets, which leaves the NoData state they set.
                if (newBets != null || oldBets != null)
                    NavigationHandler.ChangeCurrentViewState(States.Normal, null);
                IsBusy = false;
            }); }
            finally { refreshGate.Release(); }
        }

        async System.Threading.Tasks.Task<List<BetsHistoryModel>> RefreshNewHistory()
        {
            try
            {
                var now = DateTime.UtcNow.AddHours(1);
                var weekAgo = now.Subtract(TimeSpan.FromDays(7));

                var beginTime = SelectedBeginDate;
                var endTime=SelectedEndDate;

                //Create object which will be send on server
                var page = CurrentPage;
                BetsHistoryRequestModel betsRequest = new BetsHistoryRequestModel(beginTime, endTime, showOnPage, true, true, true, page, 0);
                var request = JsonConvert.SerializeObject(betsRequest);

                //Send the request and read the response
                var response = await ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.GET_USER_BETS_HISTORY, HttpMethod.Post, request);
                var result = JObject.Parse(response);

                // The page list is built from the first response, and again whenever the count
                // of bets changes.
                // The count token is parsed as an int, then truncated to short.
                var count = (short)int.Parse(result.SelectToken("count").ToString());
                if (pagesFirstAddition || count != betCount)
                {
                    betCount = count;
                    AddPages(betCount);
                    pagesFirstAddition = false;
                }

                return result.SelectToken("d").ToObject<List<BetsHistoryModel>>();
            }
            catch
            {
                // On any failure, the view shows the error and the refresh continues with no
                // recent bets.
                NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorUnableToLoadBetsHistory);
                return null;
            }
        }

        async System.Threading.Tasks.Task<List<BetsHistoryModel>> RefreshOldHistory()
        {
            try
            {
                var now = DateTime.UtcNow.AddHours(1);
                var weekAgo = now.Subtract(TimeSpan.FromDays(7));
                var yearAgo = weekAgo.AddYears(-1);

                // These are day, month and four-digit year strings with no separators. "00" pads
                // the day and month to two digits and leaves the year at full width.
                string oldEnd = now.Day.ToString("00") + now.Month.ToString("00") + now.Year.ToString("00");
                // The begin string is the date a year before a week ago.
                string oldBegin = yearAgo.Day.ToString("00") + yearAgo.Month.ToString("00") + yearAgo.Year.ToString("00");

                // The archived request asks for the same page as the recent one.
                BetsHistoryRequestModel oldBetsRequest = new BetsHistoryRequestModel(oldBegin, oldEnd, showOnPage, true, true, true, CurrentPage, 0);
                var oldRequest = JsonConvert.SerializeObject(oldBetsRequest);

                var oldResponse = await ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.GET_OLD_USER_BETS_HISTORY, HttpMethod.Post, oldRequest);
                var oldResult = JObject.Parse(oldResponse);

                var oldObj = oldResult.SelectToken("d").ToObject<OldBetsHistoryModel>();
                // An empty archive returns null, the same as a failure, but it does not switch the
                // view to NoData.
                if (oldObj.Bets.Count() > 0)
                {
                    List<BetsHistoryModel> bets = new List<BetsHistoryModel>();
                    for (int i = 0; i < oldObj.Bets.Count(); i++)
                    {
                        OldBetsHistoryModel.OldBet item = oldObj.Bets[i];

                        bets.Add(new BetsHistoryModel()
                        {
                            amountIn = item.AmountIn.ToString(),
                            amountOut = item.AmountOut.ToString(),
                            coef = item.Coef.ToString(),
                            countEvents = item.CountEvents,
                            date = (DateTime.Parse(item.Date, CultureInfo.InvariantCulture).Subtract(new DateTime(1970, 1, 1)).TotalSeconds).ToString(),
                            id = item.Id.ToString(),
                            status = item.Status.ToString(),
                            isOld = true,
                            events = null,
                        });
                    }
                    return bets;
                }
                else
                    return null;
            }
            catch
            {
                NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorUnableToLoadBetsHistory);
                return null;
            }
        }

        /// <summary>
        /// A method for the command show or hide
        /// </summary>
        async void ShowOrHide(BetsHistoryEventGroup group)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                // First throws if the group's Id is not in Bets.
                var bet = Bets.Where(i => i.Id == group.Id).First();
                var index = Bets.IndexOf(bet);

                ShowOrHideGroup(index);
            });
        }

        /// <summary>
        /// A realization of a method ShowOrHide(BetsHistoryEventGroup group)
        /// </summary>
        public void ShowOrHideGroup(int index)
        {
            //OnUIThread only!
            Device.BeginInvokeOnMainThread(() =>
            {
                // This guards against indexes from an earlier or shorter list, and against -1.
                if (index < ExpandedBets.Count && index < Bets.Count && index >= 0)
                {
                    // Expanding copies the group's events from Bets. Collapsing removes those same
                    // events again.
                    ExpandedBets[index].Expanded = !ExpandedBets[index].Expanded;
                    if (ExpandedBets[index].Expanded)
                        Bets[index].ToList().ForEach(i => ExpandedBets[index].Add(i));
                    else
                        Bets[index].ToList().ForEach(i => ExpandedBets[index].Remove(i));

                    // This raises the change on the list itself, so bindings re-read it.
                    OnPropertyChanged(nameof(ExpandedBets));
                }
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        void AddPages(short betCount)
        {
            try
            {
                // This replaces the collection instance. It is filled first: the picker reads it on
                // the main thread.
                var pagesList = new ObservableCollection<short>();
                // Pages needed, rounded up below. For example, 25 bets give 2.5, so 3 pages.
                double exactPages = betCount / (double)showOnPage;
                double pageCount;
                if (exactPages == (int)exactPages)
                    pageCount = exactPages;
                else
                    pageCount = ((int)exactPages) + 1;
                // The loop adds pageCount entries, numbered from 1. A pageCount of 2 gives pages 1 and 2.
                for (short i = 0; i < pageCount; i++)
                {
                    pagesList.Add((short)(i + 1));
                }
                PagesList = pagesList;
            }
            catch
            {
            }
        }

        /// <summary>
        /// This reloads for the current dates and page. The data arguments are ignored.
        /// </summary>
        public void RefreshData(params object[] data)
        {
            RefreshBetsHistoryCommand?.Execute(null);
        }
    }
}
