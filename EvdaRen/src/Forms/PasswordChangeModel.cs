/*
 * Carries the current and the new password together, and both stay publicly settable after
 * construction.
 */
namespace EvdaRen.Forms {
    public class PasswordChangeModel {
        public string password { get; set; }
        public string new_password { get; set; }
        public PasswordChangeModel(string _password, string _new_password) {
            this.password = _password;
            this.new_password = _new_password;
        }
    }
}
