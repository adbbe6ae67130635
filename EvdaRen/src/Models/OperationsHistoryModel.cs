/*
 * Holds the withdrawal and payment lists of an operations-history response. Their id, created_at
 * and is_closed fields line up with the arguments that OperationItemModel's constructor takes.
 */
namespace EvdaRen.Models
{
    class OperationsHistoryModel
    {
        public Withdrawal[] withdrawals { get; set; }
        public Payment[] payments { get; set; }

        public class Payment
        {
            public int id { get; set; }
            public short type { get; set; }
            public string payment_mode { get; set; }
            /// <summary>
            /// Payments carry a float value, while withdrawals carry a double amount, a status and
            /// a purse.
            /// </summary>
            public float value { get; set; }
            public bool is_closed { get; set; }
            public string created_at { get; set; }
        }

        public class Withdrawal
        {
            public string payment_mode { get; set; }
            public int id { get; set; }
            public short status { get; set; }
            public double amount { get; set; }
            public string created_at { get; set; }
            public bool is_closed { get; set; }
            public string purse { get; set; }
        }
    }
}
