/*
 * Turns one raw operation record into a display item. It parses the creation date and decides
 * whether a withdrawal can still be cancelled.
 */
using System;

namespace EvdaRen.Models
{
    class OperationItemModel
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public double Amount { get; set; }
        public short Type { get; set; }
        public int? Cashier { get; set; }
        public short? Status { get; set; } // Только для выводов
        public bool IsClosed { get; set; }
        public bool CanBeCancelled { get; set; } = false;

        public OperationItemModel(int id, string created_at, double amount, short type, int? cashier = null, short? status = null, bool is_closed = false)
        {
            Id = id;
            // DateTime.Parse uses the current culture and throws on null or unparsable text.
            CreatedAt = DateTime.Parse(created_at);
            Amount = amount;
            Type = type;
            if (type == 1) // Вывод
            {
                Status = status;
            }

            IsClosed = is_closed;
            // Only an open type-1 operation with status 0 or no status qualifies. Status 0 and not
            // closed gives true; status 2 gives false.
            if (!IsClosed && (status == 0 || !status.HasValue) && Type == 1)
                CanBeCancelled = true;
        }
    }
}
