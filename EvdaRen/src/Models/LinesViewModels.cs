/*
 * Data and view models for event lines. FullEventItemModel and its nested types mirror an event
 * record, including coefficients, period scores and gym scores. LiveDataModel wraps a batch of
 * such events with a change flag and a time stamp. CoefficientGroup and MatchesGroup copy a list
 * into a keyed ObservableCollection for grouped lists. CoefficientGroup and MatchesItemModel raise
 * PropertyChanged for their UI state flags. LiveMatchStatistics flattens an event's time, scores,
 * period scores and gym scores into display strings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Newtonsoft.Json;

namespace EvdaRen.Models
{
    class ItemsToLineMatches
    {
        public short sportID { get; set; }
        public short countryID { get; set; }
        public int tourneyID { get; set; }
        public string tourneyName { get; set; } = null;
    }

    /// <summary>
    /// Listing INotifyPropertyChanged again maps the interface to the public event declared here,
    /// so listeners attached through the interface receive the Expanded notifications raised below.
    /// </summary>
    class CoefficientGroup : ObservableCollection<FullEventItemModel.Coefficient>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private bool expanded;
        public bool Expanded
        {
            get => expanded;

            set
            {
                this.expanded = value;
                // An empty property name tells listeners that every property may have changed, so
                // bindings re-read all of them.
                OnPropertyChanged("");
            }
        }
        public string Key { get; set; }

        /// <summary>
        /// Expanded is set before the items are copied. Items are added one at a time, so a null
        /// items argument throws at items.Count.
        /// </summary>
        public CoefficientGroup(string key, ObservableCollection<FullEventItemModel.Coefficient> items, bool expanded = true) : base()
        {
            Key = key;
            Expanded = expanded;
            for (int i = 0; i < items.Count; i++)
                this.Add(items[i]);
        }
    }

    class SportItemModel
    {
        public short ID { get; set; }
        public string text { get; set; } = "";
    }

    class CountryItemModel
    {
        public short ID { get; set; }
        public string text { get; set; } = "";
    }

    class TournamentItemModel
    {
        public int ID { get; set; }
        public string tourneyName { get; set; } = "";
    }

    class MatchesItemModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Only SelectedCoefIndex and Toggled raise PropertyChanged; the other properties change
        /// without notifying bindings.
        /// </summary>
        public double ID { get; set; }
        public double eventDate { get; set; }
        public double time { get; set; }
        public string[] teams { get; set; } = new string[] { "" };
        public string scores { get; set; }
        public string period { get; set; }
        public string period_name { get; set; }
        public FullEventItemModel.Coefficient first_team { get; set; }
        public FullEventItemModel.Coefficient draw { get; set; }
        public FullEventItemModel.Coefficient second_team { get; set; }

        private int selectedCoefIndex;
        public int SelectedCoefIndex
        {
            get => selectedCoefIndex;

            set
            {
                this.selectedCoefIndex = value;
                OnPropertyChanged("");
            }
        }

        private bool toggled;
        public bool Toggled
        {
            get => toggled;

            set
            {
                this.toggled = value;
                OnPropertyChanged("");
            }
        }
    }


    /// <summary>
    /// Mirrors a full event record. IDs and dates are doubles, which hold whole numbers exactly up
    /// to 2^53.
    /// </summary>
    public class FullEventItemModel
    {
        public double ID { get; set; }
        public short sportID { get; set; }
        public string sportName { get; set; } = "";
        public int tourneyID { get; set; }
        public string tourneyName { get; set; } = "";
        public double eventDate { get; set; }
        public double time { get; set; }
        public string[] teams { get; set; } = new string[] { "" };
        public string scores { get; set; }
        public Coefficient[] coefGroups { get; set; }
        public Coefficient[] coefs { get; set; }
        public string period { get; set; } = "";
        public string period_name { get; set; } = "";
        /// <summary>
        /// pscores is read through EmptyArrayOrDictionaryConverter rather than the default
        /// dictionary handling.
        /// </summary>
        [JsonConverter(typeof(EmptyArrayOrDictionaryConverter))]
        public PScore pscores { get; set; }
        public float actplayer { get; set; }
        public float opp1id { get; set; }
        public float opp2id { get; set; }
        public Gym gym { get; set; }
        public SInfo[] sinfo { get; set; }
        public string[] dinfo { get; set; }


        public class Coefficient
        {
            /// <summary>
            /// rate is backed by this field, which starts null, so a coefficient with no rate
            /// reports null rather than 0. ID starts at "-1" and ocGroupID at -1 until they are
            /// set.
            /// </summary>
            private float? rateValue = null;
            public string ID { get; set; } = "-1";
            public string betNameLong { get; set; } = "";
            public string ocGroupName { get; set; } = "";
            public short ocGroupID { get; set; } = -1;
            public float? rate { get => rateValue; set => rateValue = value; }
            public BetslipInfoFull betslipInfoFull { get; set; }


            public class BetslipInfoFull
            {
                public string big_bet_pointer { get; set; } = null;
                public double? eventId { get; set; }
            }
        }

        public class SInfo
        {
            public string Key { get; set; } = "";
            public string Value { get; set; } = "";
        }

        public class Gym
        {
            public string S1 { get; set; } = "0";
            public string S2 { get; set; } = "0";
        }

        public class Player
        {
            public string SCORE_ONE { get; set; } = "";
            public string SCORE_TWO { get; set; } = "";
        }

        /// <summary>
        /// Period scores keyed by string, each value a Player pair of SCORE_ONE and SCORE_TWO
        /// strings.
        /// </summary>
        public class PScore : Dictionary<string, Player>
        {

        }
    }

    /// <summary>
    /// Adds no members and passes every argument to CoefficientGroup unchanged.
    /// </summary>
    class LiveCoefficientsGroup : CoefficientGroup
    {
        public LiveCoefficientsGroup(string key, ObservableCollection<FullEventItemModel.Coefficient> items, bool expanded = true) : base(key, items, expanded)
        {
        }
    }

    /// <summary>
    /// Copies the items one at a time into a keyed collection; a null items list throws at
    /// items.Count.
    /// </summary>
    class MatchesGroup : ObservableCollection<MatchesItemModel>
    {
        public string Key { get; set; }

        public MatchesGroup(string key, ObservableCollection<MatchesItemModel> items) : base()
        {
            Key = key;
            for (int i = 0; i < items.Count; i++)
                this.Add(items[i]);
        }
    }

    public class LiveDataModel
    {
        public bool IsChanges { get; set; }
        public LiveEvents[] LEvents { get; set; }
        public long TimeStamp { get; set; }
        /// <summary>
        /// Adds nothing to FullEventItemModel, so each live event has the same shape as a full
        /// event.
        /// </summary>
        public class LiveEvents : FullEventItemModel
        {
        }
    }

    public class LiveMatchStatistics
    {
        public double? Time { get; set; } = 0;
        public string Scores { get; set; } = "";
        public string Period { get; set; } = "";
        public string PeriodName { get; set; } = "";
        public string Pscores { get; set; } = "";
        public bool GymScoresIsVisible { get; set; } = false;
        public string GymS1 { get; set; }
        public string GymS2 { get; set; }

        /// <summary>
        /// Leaves Scores, Period, PeriodName and Pscores empty and Time at 0, with gym scores
        /// hidden.
        /// </summary>
        public LiveMatchStatistics()
        {
            GymScoresIsVisible = false;
        }

        public LiveMatchStatistics(double time, string scores, string period, string period_name, FullEventItemModel.PScore pscores, FullEventItemModel.Gym gym)
        {
            Time = time;
            // Null or empty inputs keep the "" defaults, so Scores, Period and PeriodName never
            // become null.
            if (!string.IsNullOrEmpty(scores))
                Scores = scores;
            if (!string.IsNullOrEmpty(period))
                Period = period;
            if (!string.IsNullOrEmpty(period_name))
                PeriodName = period_name;
            if (pscores != null && pscores.Keys != null)
            {
                // Each entry appends " A - B;" in dictionary enumeration order, so entries (6,4)
                // and (3,6) give " 6 - 4; 3 - 6;". ElementAt walks the dictionary from its start
                // on each pass.
                for (int i = 0; i < pscores.Count; i++)
                {
                    Pscores += " " + pscores.ElementAt(i).Value.SCORE_ONE + " - " + pscores.ElementAt(i).Value.SCORE_TWO + ";";
                }
            }

            // Shown when either gym score is non-empty. Gym defaults both scores to "0", so a Gym
            // whose values were not set to null or empty counts as visible.
            if (gym != null && (!string.IsNullOrEmpty(gym.S1) || !string.IsNullOrEmpty(gym.S2)))
            {
                GymS1 = gym.S1;
                GymS2 = gym.S2;
                GymScoresIsVisible = true;
            }
        }
    }
}
