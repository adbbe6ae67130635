/*
 * Groups one bet's events into an observable list that also carries the bet's summary fields. The
 * constructor copies the summary values, formats the payout and the coefficient, and adds the
 * given events in order. Setting Expanded raises PropertyChanged with an empty name. RefreshEvents
 * posts the bet id to the old-bet-content endpoint and replaces the items with the events it
 * returns.
 */
using EvdaRen.Handlers;
using EvdaRen.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Net.Http;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.Models
{
    class BetsHistoryEventGroup : ObservableCollection<BetsHistoryModel.EventHistoryModel>, INotifyPropertyChanged
    {
        public string Date { get; set; } = "";
        public string Id { get; set; } = "";
        public string Status { get; set; } = "";
        public string AmountIn { get; set; } = "";
        public string AmountOut { get; set; } = "";
        public string Coef { get; set; } = "";
        public string BetCode { get; set; } = "";

        public short? Type { get; set; }
        public short? CountEvents { get; set; }
        public bool IsOld { get; set; }

        private bool expanded;
        public bool Expanded
        {
            get => expanded;
            set
            {
                expanded = value;
                // An empty property name is the usual signal that every property changed, so
                // bindings read all of their values again.
                OnPropertyChanged("");
            }
        }

        /// <summary>
        /// items must not be null. Its events are added in index order, and each add raises
        /// CollectionChanged.
        /// </summary>
        public BetsHistoryEventGroup(string id, ObservableCollection<BetsHistoryModel.EventHistoryModel> items, string date, string status, string amountIn, string amountOut, string coef, short? type, short? countEvents, string betCode, bool expanded = true, bool isOld = false)
        {
            Id = id;
            Date = date;
            Status = status;
            AmountIn = amountIn;
            // AmountOut and Coef are normalised through FormatAmount, while AmountIn is stored as
            // given.
            AmountOut = FormatAmount(amountOut);
            Coef = FormatAmount(coef);
            Type = type;
            CountEvents = countEvents;
            // This runs inside the constructor, before anyone can subscribe, so the
            // null-conditional invoke does nothing here.
            Expanded = expanded;
            BetCode = betCode;
            IsOld = isOld;

            for(int i = 0; i < items.Count; i++)
            {
                Add(items[i]);
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command that wraps RefreshEvents.
        /// </summary>
        ICommand RefreshEventsCommand => new Command(RefreshEvents);

        async void RefreshEvents()
        {
            // The id is lower-cased before sending, so an Id of "AB12" is sent as {"id":"ab12"}.
            string request = Newtonsoft.Json.JsonConvert.SerializeObject(new { id = this.Id.ToLower() });
            var response = await ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.GET_OLD_BET_CONTENT, HttpMethod.Post, request);
            List<BetsHistoryModel.EventHistoryModel> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<BetsHistoryModel.EventHistoryModel>>(response);
            // Loaded events replace the existing items.
            Clear();
            for(int i = 0; i < list.Count; i++)
            {
                Add(list[i]);
            }
        }

        string FormatAmount(string amount) {
            // The invariant culture makes "." the decimal separator, and text that can't be parsed
            // throws. For example, "3.0" gives "3" and "2.5" gives "2.50", where the separator
            // follows the current culture.
            double res = double.Parse(amount, CultureInfo.InvariantCulture.NumberFormat);
            return (int)res == res ? ((int)res).ToString() : res.ToString("0.00");
        }

        /// <summary>
        /// The new keyword hides the base event. This event is raised only through
        /// OnPropertyChanged below.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
