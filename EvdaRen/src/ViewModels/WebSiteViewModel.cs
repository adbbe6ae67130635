/*
 * Backs a page that shows a web address with a busy flag. Both properties raise PropertyChanged
 * when set, and ToggleBusyCommand sets IsBusy from its command parameter.
 */
using EvdaRen.Handlers;
using EvdaRen.Managers;
using EvdaRen.Resources;
using EvdaRen.Settings;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Net.Http;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    class WebSiteViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starting address, used until a binding or caller sets Url.
        /// </summary>
        private string _url = "https://site.example";
        public string Url
        {
            get => _url;
            set
            {
                _url = value;
                OnPropertyChanged();
            }
        }

        private bool isBusy = false;
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                OnPropertyChanged();
            }
        }

        public WebSiteViewModel()
        {            
        }

        public ICommand ToggleBusyCommand => new Command<bool>(ToggleBusy);

        /// <summary>
        /// Command&lt;bool&gt; always passes its parameter, so the default of true applies only to
        /// direct calls.
        /// </summary>
        private void ToggleBusy(bool enable = true)
        {
            IsBusy = enable;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion
    }
}
