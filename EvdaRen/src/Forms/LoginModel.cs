/*
 * Holds login credentials, a phone and a password, that are fixed at construction because both
 * setters are private.
 */
namespace EvdaRen.Forms {
    public class LoginModel {
        private string _phone;
        private string _password;
        /// <summary>
        /// The getter turns a null backing field into an empty string, so the parameterless
        /// constructor yields "" for both properties.
        /// </summary>
        public string phone { get { return _phone ?? ""; } private set => _phone = value; }
        public string password { get { return _password ?? ""; } private set => _password = value; }
        public LoginModel() { }
        public LoginModel(string _phone, string _password) {
            this.phone = _phone;
            this.password = _password;
        }
    }
}
