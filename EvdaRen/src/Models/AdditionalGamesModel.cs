/*
 * Maps integer keys to game records, whose upper-case properties hold a start value, ids, a
 * number, a league id and several name variants for each opponent.
 */
using System.Collections.Generic;

namespace EvdaRen.Models
{
    /// <summary>
    /// As a Dictionary subclass it supports every lookup by int key, and keys stay unique, so
    /// adding a key twice throws.
    /// </summary>
    class AdditionalGamesModel : Dictionary<int, AdditionalGamesModel.Game>
    {
        /// <summary>
        /// Every value-typed member is nullable, so a missing value stays null instead of turning
        /// into zero.
        /// </summary>
        public class Game {
            public double? START { get; set; }
            public double? ID { get; set; }
            public double? MAIN_ID { get; set; }
            public uint?  NUM { get; set; }
            public uint? LIGA_ID { get; set; }
            public string OPP1_NAME { get; set; }
            public string OPP2_NAME { get; set; }
            public string OPP1_RUS { get; set; }
            public string OPP2_RUS { get; set; }
            public string OPP1_ENG { get; set; }
            public string OPP2_ENG { get; set; }
            public uint? OPP1_ID { get; set; }
            public uint? OPP2_ID { get; set; }
            public string EXTENDET_NAME { get; set; }
        }
    }
}
