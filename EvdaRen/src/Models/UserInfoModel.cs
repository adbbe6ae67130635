/*
 * User data shapes. A result pairs main profile data, additional data and an auth string. A
 * request updates card, document number and address, and a balance comes with its currency.
 */
using EvdaRen.Settings;

namespace EvdaRen.Models
{
    public class UserResult
    {
        public UserProfileMainData personal { get; set; }
        public UserProfileAdditionalData additional { get; set; }
        public string auth { get; set; }
    }

    public class UserProfileMainData
    {
        public int? id { get; set; }
        public string first_name { get; set; } = "";
        public string middle_name { get; set; } = "";
        public string last_name { get; set; } = "";
        /// <summary>
        /// Nullable, so a missing balance stays null rather than 0.
        /// </summary>
        public float? balance { get; set; }
        /// <summary>
        /// Defaults to MainSettings.ServerCurrency as read when the object is created, until a
        /// value is assigned.
        /// </summary>
        public string currency { get; set; } = MainSettings.ServerCurrency;
    }

    public class UserProfileAdditionalData
    {
        public int? id { get; set; }
        public int? user { get; set; }
        public string address { get; set; } = "";
        public string card { get; set; } = "";
        public string number_document { get; set; } = "";
    }

    public class UserUpdateInfoRequestModel
    {
        public string card { get; set; }
        public string number_document { get; set; }
        public string address { get; set; }

        /// <summary>
        /// Every omitted argument becomes "", not null.
        /// </summary>
        public UserUpdateInfoRequestModel(string _card = "", string _number_document = "", string _address = "")
        {
            card = _card;
            number_document = _number_document;
            address = _address;
        }
    }

    public class UserBalanceData
    {
        public float? balance { get; set; }
        public string currency { get; set; }
    }
}
