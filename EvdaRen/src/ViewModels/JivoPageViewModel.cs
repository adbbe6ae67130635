/*
 * Supplies a web view source for a chat page. The constructor runs the load command at once.
 * LoadChatPage, on a background task, creates an HtmlWebViewSource that has only BaseUrl set to
 * the fixed Url, then sets the Normal view state. RefreshData reruns the same load.
 */
using EvdaRen.Handlers;
using EvdaRen.Resources;
using EvdaRen.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    class JivoPageViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed page address; the private setter is not used in this class, so Url never changes.
        /// </summary>
        public string Url { get; private set; } = "https://sportsbook.example/jivosite_chat.html";

        HtmlWebViewSource content;
        public HtmlWebViewSource Content
        {
            get
            {
                return content;
            }
            private set
            {
                content = value;
                OnPropertyChanged("");
            }
        }

        public ICommand LoadChatPageCommand { get => new Command(LoadChatPage); }

        public JivoPageViewModel()
        {
            LoadChatPageCommand?.Execute(null);
        }
        private async void LoadChatPage()
        {
            await Task.Run(() =>
            {
                try
                {
                    // Only BaseUrl is set and Html stays unset, so the source carries no markup of
                    // its own.
                    Content = new HtmlWebViewSource()
                    {
                        BaseUrl = Url
                    };

                    NavigationHandler.ChangeCurrentViewState(States.Normal);
                }
                catch (Exception e)
                {
                    // Any exception while building the source shows the page-load error as a
                    // NoData state.
                    NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorUnableToLoadPage);
                }
            });
        }

        /// <summary>
        /// Takes no arguments and simply re-executes the load command.
        /// </summary>
        public void RefreshData()
        {
            LoadChatPageCommand?.Execute(null);
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
