/*
 * A name and description pair for one statistics entry.
 */
namespace EvdaRen.Models
{
    class StatisticsModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
