/*
 * Holds one bet from the history: its date, id, status, amounts, coefficient, type, event count,
 * code and old-bet flag, plus an array of its event details.
 */
namespace EvdaRen.Models
{
    class BetsHistoryModel
    {
        public string date { get; set; } = "";
        public string id { get; set; } = "";
        public string status { get; set; } = "";
        public string amountIn { get; set; } = "";
        public string amountOut { get; set; } = "";
        public string coef { get; set; } = "";
        public short? type { get; set; }
        public short? countEvents { get; set; }
        /// <summary>
        /// Unlike the string fields, events has no initializer and stays null until it is assigned.
        /// </summary>
        public EventHistoryModel[] events { get; set; }
        public string betCode { get; set; } = "";
        public bool isOld { get; set; } = false;

        /// <summary>
        /// Describes one event of a bet: its name, outcome name, tournament, score, date value,
        /// coefficient and status.
        /// </summary>
        public class EventHistoryModel
        {
            public string name { get; set; } = "";
            public string oc_name { get; set; } = "";
            public string tournamentName { get; set; } = "";
            public string score { get; set; } = "";
            public double? dateEvent { get; set; }
            /// <summary>
            /// coef starts at 0 rather than null, while dateEvent and status start as null.
            /// </summary>
            public float? coef { get; set; } = 0;
            public short? status { get; set; }
        }
    }
}
