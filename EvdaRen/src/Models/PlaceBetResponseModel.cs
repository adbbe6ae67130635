/*
 * Shape of a bet-placement response. The outer class holds no data itself. Its nested Bet type
 * carries the bet and transfer IDs and a Data block. That block holds a status, error codes and
 * message, a bet header detail under d, and a list of content entries.
 */
namespace EvdaRen.Models
{
    class PlaceBetResponseModel
    {
        public PlaceBetResponseModel()
        {
        }

        public class Bet
        {
            /// <summary>
            /// Identifiers are doubles, which keep whole numbers exact only up to 2^53
            /// (9,007,199,254,740,992).
            /// </summary>
            public double bet_id { get; set; }
            public double transfer_id { get; set; }
            public Data data { get; set; }

            public class Data
            {
                public D d { get; set; }
                /// <summary>
                /// Maps a JSON field named literally __type.
                /// </summary>
                public string __type { get; set; }
                public double BetCode { get; set; }
                /// <summary>
                /// status, errorCode and fullErrorCode are shorts, so they hold only -32768 to
                /// 32767.
                /// </summary>
                public short status { get; set; }
                public BetsContentDataListClass[] BetsContentDataList { get; set; }
                public short errorCode { get; set; }
                public short fullErrorCode { get; set; }
                public string errorMessage { get; set; }

                public class D
                {
                    public BetHeadDetailClass BetHeadDetail { get; set; }

                    /// <summary>
                    /// Header of the placed bet. It holds flags with their name, bet and live type,
                    /// original and current coefficient, stake per bet, possible win, event, market
                    /// and variant counts, and text details.
                    /// </summary>
                    public class BetHeadDetailClass
                    {
                        public int BetHeadFlags { get; set; }
                        public string LiveType { get; set; }
                        public float AmountOut { get; set; }
                        public int NumberMarkets { get; set; }
                        public bool IsDeleted { get; set; }
                        public float CoefOrig { get; set; }
                        public double BetCode { get; set; }
                        public string ShortDetail { get; set; }
                        public string Match { get; set; }
                        public int CountVariants { get; set; }
                        /// <summary>
                        /// BetDate is a double, like EventDate in each content entry.
                        /// </summary>
                        public double BetDate { get; set; }
                        public string BetType { get; set; }
                        public short Bet { get; set; }
                        public short Status { get; set; }
                        public short CountEvents { get; set; }
                        public short SportId { get; set; }
                        public double BetId { get; set; }
                        public float Coef { get; set; }
                        public short StakePerBet { get; set; }
                        public string BetHeadFlagsName { get; set; }
                        public string Detail { get; set; }
                        public string BetHeadName { get; set; }
                        public bool IsLive { get; set; }
                        public float PosWin { get; set; }
                    }
                }

                /// <summary>
                /// One entry of BetsContentDataList. It gives a bet line's tournament, teams,
                /// original and current coefficient, result texts, outcome, and live and bonus
                /// flags.
                /// </summary>
                public class BetsContentDataListClass
                {
                    public double LinesId { get; set; }
                    public short CountResults { get; set; }
                    public short Outcome { get; set; }
                    public string TournamentName { get; set; }
                    public bool IsBonus { get; set; }
                    public float CoefOrig { get; set; }
                    public float Coef { get; set; }
                    public string BetName { get; set; }
                    public string Result { get; set; }
                    public short SportId { get; set; }
                    public bool IsLive { get; set; }
                    public double EventDate { get; set; }
                    public string SiteBetId { get; set; }
                    public string Teams { get; set; }
                    public string MainResult { get; set; }                    
                }
            }
        }
    }
}
