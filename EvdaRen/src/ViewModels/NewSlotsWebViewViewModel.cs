/*
 * Holds the URL shown by the slot web view and turns the device to landscape when the view model
 * is created. RefreshData raises the URL change again so that bindings read it again.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace EvdaRen.ViewModels {
    internal class NewSlotsWebViewViewModel : INotifyPropertyChanged, IRefreshable {
        private string _url;

        public string Url {
            get => _url;
            set { _url = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The URL is taken only when the argument is a string; otherwise Url stays null. Landscape
        /// is set either way.
        /// </summary>
        public NewSlotsWebViewViewModel(object obj) {
            if (obj is string)
                Url = (string)obj;
            DependencyService.Get<IOrientationService>().Landscape();
        }

        #region Interface IRefreshable Implementation

        public void RefreshData(params object[] data) {
            // Reassigning the same value stores nothing new, but it still raises PropertyChanged.
            Url = Url;
        }
        #endregion

        #region Interface INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName = "") {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
