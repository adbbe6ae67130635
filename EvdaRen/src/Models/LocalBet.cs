/*
 * Pairs an optional event ID with a big_bet_pointer string.
 */
namespace EvdaRen.Models
{
    class LocalBet
    {
        public double? eventId { get; set; }
        public string big_bet_pointer { get; set; }
    }
}
