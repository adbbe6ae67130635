/*
 * Holds registration data (phone, password and name), plus a currency read from the server
 * settings when each instance is created.
 */
namespace EvdaRen.Forms {
    public class RegisterModel {
        private string _phone;
        private string _password;
        private string _name;
        /// <summary>
        /// As in LoginModel, a null value passed to the constructor reads back as an empty string.
        /// </summary>
        public string phone { get { return _phone ?? ""; } private set => _phone = value; }
        public string password { get { return _password ?? ""; } private set => _password = value; }
        public string name { get { return _name ?? ""; } private set => _name = value; }
        /// <summary>
        /// The initializer copies MainSettings.ServerCurrency during construction, and the private
        /// setter stops callers from choosing another currency.
        /// </summary>
        public string currency { get; private set; } = EvdaRen.Settings.MainSettings.ServerCurrency;
        public RegisterModel(string _phone, string _password, string _name) {
            this.phone = _phone;
            this.password = _password;
            this.name = _name;
        }
    }
}
