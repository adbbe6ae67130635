/*
 * Request body for placing bets: a need_calc flag plus a Data block. Data holds the bet list,
 * stake, real amount, odds-change acceptance, system index and language.
 */
using Xamarin.Forms;

namespace EvdaRen.Models
{
    class PlaceBetRequestModel
    {
        public bool need_calc { get; set; }
        /// <summary>
        /// Data is created before the constructor body runs, so lang is read at that moment.
        /// </summary>
        public Data data { get; set; } = new Data();

        public PlaceBetRequestModel(string[] _list_bets, short _betAmount, short _realAmount, bool _need_calc = true, bool _doAcceptOddsChanges = true, int _systemIndex = -1)
        {
            data.list_bets = _list_bets;
            data.betAmount = _betAmount;
            data.realAmount = _realAmount;
            data.doAcceptOddsChanges = _doAcceptOddsChanges;
            data.systemIndex = _systemIndex;
            need_calc = _need_calc;
        }

        public class Data
        {
            public short betAmount { get; set; }
            public bool doAcceptOddsChanges { get; set; }
            public string[] list_bets { get; set; }
            public short realAmount { get; set; }
            public int systemIndex { get; set; }
            /// <summary>
            /// Requires Application.Current and a string stored under the "Language" key in its
            /// Properties; a missing key throws.
            /// </summary>
            public string lang { get; set; } = (string)Application.Current.Properties["Language"];
        }
    }
}
