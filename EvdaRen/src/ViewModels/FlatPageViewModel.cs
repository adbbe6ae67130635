/*
 * Loads a static HTML page chosen by FlatPageType. The constructor picks the URL template from
 * WebSettings.FlatPageUrls and starts loading at once. LoadFlatPage fills in the stored language,
 * fetches JSON and reads the "result" object's text. It wraps that text in a web view source and
 * sets the Normal or NoData view state. RefreshData reruns the load.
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
    class FlatPageViewModel : System.ComponentModel.INotifyPropertyChanged, IRefreshable
    {
        public string Url { get; private set; }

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

        public ICommand LoadFlatPageCommand { get => new Command(LoadFlatPage); }

        public FlatPageViewModel(MainSettings.FlatPageType type)
        {

            // The dictionary indexer throws KeyNotFoundException when the type has no URL entry,
            // before any load starts.
            Url = WebSettings.FlatPageUrls[type];
            LoadFlatPageCommand?.Execute(null);
        }
        private async void LoadFlatPage()
        {
            await Task.Run(async () =>
            {
                try
                {
                    // The template's {0} is replaced with the stored language; a missing
                    // "Language" property throws and ends in the NoData state.
                    string formattedUrl = string.Format(Url, Xamarin.Forms.Application.Current.Properties["Language"]);
                    string response = await Handlers.ApiHandler.Instance.SendAsync(formattedUrl, System.Net.Http.HttpMethod.Get);
                    JObject result = JObject.Parse(response);

                    Models.FlatPageModel model = result.SelectToken("result").ToObject<Models.FlatPageModel>();

                    Content = new HtmlWebViewSource()
                    {
                        Html = "<head><style>body {margin: 0px; padding: 0px;}</style></head>" + model.text
                    };

                    NavigationHandler.ChangeCurrentViewState(States.Normal);
                }
                catch (Exception e)
                {
                    NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorUnableToLoadPage);
                }
            });
        }

        /// <summary>
        /// The arguments are ignored; only the page is reloaded.
        /// </summary>
        public void RefreshData(params object[] data)
        {
            LoadFlatPageCommand?.Execute(null);
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
