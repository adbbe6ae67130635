/*
 * Holds older bet history: a nullable count, the sums of stakes and of payouts, and an array of
 * individual bets.
 */
namespace EvdaRen.Models
{
    class OldBetsHistoryModel
    {
        public short? Count { get; set; }
        public double AmountSum { get; set; }
        public double AmountSumOut { get; set; }
        /// <summary>
        /// Bets has no initializer and stays null until it is assigned.
        /// </summary>
        public OldBet[] Bets { get; set; }

        /// <summary>
        /// Unlike EventHistoryModel, Id, Coef, the amounts and Status are non-nullable doubles, so
        /// values that are never set read as 0, and the string fields start empty.
        /// </summary>
        public class OldBet
        {
            public string Name { get; set; } = "";
            public string Date { get; set; } = "";
            public string Match { get; set; } = "";
            public string Code { get; set; } = "";
            public string Score { get; set; } = "";
            public string DateEvent { get; set; } = "";
            public string Tournament { get; set; } = "";
            public string MinMatch { get; set; } = "";
            public double Id { get; set; }
            public double Coef { get; set; }
            public double AmountIn { get; set; }
            public double AmountOut { get; set; }
            public double Status { get; set; }
            public bool IsLive { get; set; }
            public int Flag { get; set; }
            public short? CountEvents { get; set;  }
        }
    }
}
