/*
 * Cashier details with a one-line display text, and the request body for a withdrawal by amount,
 * cashier, requisites and payment mode.
 */
namespace EvdaRen.Models
{
    class CashierModel
    {
        public int id { get; set; }
        public string first_name { get; set; } = "";
        public string address { get; set; } = "";
        public string phone { get; set; } = "";

        public string DisplayData
        {
            get
            {
                // Each non-empty field is followed by "; ", so first_name "A" and phone "1" give
                // "A; 1; ". A null field is not equal to "", so it adds a bare "; ".
                return (first_name != "" ? first_name + "; " : "") +
                       (address != "" ? address + "; " : "") +
                       (phone != "" ? phone + "; " : "");
            }
        }
    }

    class WithdrawalModel
    {
        public string value { get; set; }
        public string requisites { get; set; }
        public string payment_mode { get; set; }
        public int? cashier_id { get; set; }

        public WithdrawalModel(
            string _value,
            int? _cashier_id = null,
            string _requisites = "",
            string _payment_mode = "Card")
        {
            value = _value;
            cashier_id = _cashier_id;
            payment_mode = _payment_mode;
            requisites = _requisites;
        }
    }
}
