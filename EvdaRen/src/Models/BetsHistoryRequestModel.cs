/*
 * Request body for a bet-history query: a time window, a page size and page, a period type, and
 * show flags for loss, win and work bets. One constructor turns DateTime values into strings of
 * Unix seconds; the other stores the begin and end strings as given. Both constructors assign page
 * and periodType, so the property initializers are replaced on every construction.
 */
using System;
namespace EvdaRen.Models
{
    class BetsHistoryRequestModel
    {
        public string begin { get; set; }
        public string end { get; set; }
        public short? count { get; set; }
        public bool showLossBets { get; set; }
        public bool showWinBets { get; set; }
        public bool showWorkBets { get; set; }
        public short? page { get; set; } = 0;
        public short? periodType { get; set; } = 0;

        public BetsHistoryRequestModel(DateTime _begin, DateTime _end, short _count = 10, bool _showLossBets = true, bool _showWinBets = true, bool _showWorkBets = true, short _page = 1, short _periodType = 0)
        {
            // Whole seconds since 1970-01-01, cast to int so the fraction is dropped: 1970-01-02
            // 12:00:30.7 gives 129630.7 seconds, stored as "129630".
            begin = ((int)_begin.Subtract(new DateTime(1970, 1, 1)).TotalSeconds).ToString();
            end = ((int)_end.Subtract(new DateTime(1970, 1, 1)).TotalSeconds).ToString();
            count = _count;
            showLossBets = _showLossBets;
            showWinBets = _showWinBets;
            showWorkBets = _showWorkBets;

            page = _page;
            periodType = _periodType;
        }

        public BetsHistoryRequestModel(string _begin, string _end, short _count = 10, bool _showLossBets = true, bool _showWinBets = true, bool _showWorkBets = true, short _page = 1, short _periodType = 0)
        {
            begin = _begin;
            end = _end;
            count = _count;
            showLossBets = _showLossBets;
            showWinBets = _showWinBets;
            showWorkBets = _showWorkBets;

            page = _page;
            periodType = _periodType;
        }
    }
}
