/*
 * Search response read as a dictionary from integer keys to event results. Each result holds an
 * ID, a start value, both opponents and the league in paired _RUS and _ENG forms, plus NAME and
 * LIGA_NAME.
 */
using System.Collections.Generic;

namespace EvdaRen.Models
{
    class SearchModel : Dictionary<int, SearchModel.SearchResult>
    {
        public class SearchResult
        {
            public double ID { get; set; }
            public double START { get; set; }
            public string OPP1_RUS { get; set; }
            public string OPP1_ENG { get; set; }
            public string OPP2_RUS { get; set; }
            public string OPP2_ENG { get; set; }
            public string LIGA_RUS { get; set; }
            public string LIGA_ENG { get; set; }
            public string NAME { get; set; }
            public string LIGA_NAME { get; set; }
        }
    }
}
