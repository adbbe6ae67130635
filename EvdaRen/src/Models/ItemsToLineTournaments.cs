/*
 * Holds a sport ID, a country ID and an optional country name.
 */
namespace EvdaRen.Models
{
    class ItemsToLineTournaments
    {
        public short sportID { get; set; }
        public short countryID { get; set; }
        public string countryName { get; set; } = null;
    }
}
