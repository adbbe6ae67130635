/*
 * Site settings response: a status, an error message, and a result with currencies and with limits
 * for bets, withdrawals and top-ups. Limitation and EventCounter are small standalone shapes
 * beside it.
 */
namespace EvdaRen.Models
{
    class Limitation
    {
        /// <summary>
        /// Limitation keeps max and min as strings, unlike the float limits nested in SiteSettings.
        /// </summary>
        public string max { get; set; }
        public string min { get; set; }
    }

    class SiteSettings
    {
        public int status { get; set; }
        public string error_message { get; set; }
        public Result result { get; set; }

        public class Result
        {
            public string[] currencies { get; set; }
            public Limits limits { get; set; }

            public class Limits
            {
                public Payment payment { get; set; }
                public Bets bets { get; set; }

                public class Payment
                {
                    public PaymentLimitation withdrawal { get; set; }
                    public PaymentLimitation top_up { get; set; }

                    public class PaymentLimitation
                    {
                        public float min { get; set; }
                        public float max { get; set; }
                    }
                }

                public class Bets
                {
                    public float min { get; set; }
                    public float max { get; set; }
                }
            }

            /// <summary>
            /// Declares no members.
            /// </summary>
            public class Inbet_KF
            {

            }
        }
    }

    class EventCounter
    {
        /// <summary>
        /// A single count value.
        /// </summary>
        public int dataCount { get; set; }
    }
}
