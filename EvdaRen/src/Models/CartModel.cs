/*
 * Shape of a betting cart: a list of bets and a betslip type ID. Each bet holds display text (long
 * and short names, teams, tournament, sport, event date, rate), a BetInfo with the stake amount
 * and its limits, and a BetslipInfo with betId, eventId, big_bet_pointer, rate and a live flag.
 */
namespace EvdaRen.Models
{
    class CartModel
    {
        public Bet[] bets { get; set; }
        public string betslipTypeID { get; set; }

        public class Bet
        {
            public string ID { get; set; }
            public BetInfo betInfo { get; set; }
            public string betNameLong { get; set; }
            public string betNameShort { get; set; }
            public BetslipInfo betslipInfo { get; set; }
            public string eventDate { get; set; }
            public string rate { get; set; }
            public string sportName { get; set; }
            public string[] teams { get; set; }
            public string tourneyName { get; set; }

            public class BetslipInfo
            {
                public string betId { get; set; }
                public string a1 { get; set; } = null;
                public string a2 { get; set; } = null;
                public string big_bet_pointer { get; set; }
                public string eventId { get; set; }
                public string fs { get; set; } = null;
                public bool isLive { get; set; } = false;
                public string rate { get; set; }
            }

            public class BetInfo
            {
                /// <summary>
                /// Nullable floats, so a missing amount or limit stays null instead of reading as
                /// 0.
                /// </summary>
                public float? betAmount { get; set; }
                public float? maxBet { get; set; }
                public float? minBet { get; set; }
            }
        }
    }
}
