/*
 * Lists the countries for a chosen sport and navigates to the tournaments of a tapped country. The
 * constructor builds the countries URL from the sport ID and the stored language, then registers
 * RefreshCollection with TaskManager. Any argument other than a SportItemModel leaves the URL and
 * SportSelectedItem unset and registers no task.
 */
using EvdaRen.Handlers;
using EvdaRen.Managers;
using EvdaRen.Models;
using EvdaRen.Settings;
using EvdaRen.Views;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    class LineCountriesDataViewModel : AbstractLineDataViewModel<CountryItemModel>
    {
        public SportItemModel SportSelectedItem { get; set; }
        public override uint RefreshCollectionTaskID { get; set; }
        public LineCountriesDataViewModel(object item)
        {
            if(item is SportItemModel sport)
            {
                Url = string.Format(WebSettings.DordanexBetsSystemUrls.COUNTRIES_ITEMS_URL + sport.ID, Application.Current.Properties["Language"]);
                SportSelectedItem = sport;
                RefreshCollectionTaskID = TaskManager.Instance.RegisterTask(RefreshCollection);
            }
        }
        public override CountryItemModel SelectedItem
        {
            // Always returns null, so the list keeps no lasting selection and the same country can
            // be tapped again.
            get => null;
            set
            {
                if (value != null && value is CountryItemModel)
                {
                    // Passes the sport ID, country ID and country name on to the tournaments view.
                    ItemsToLineTournaments itemsToLineTournaments = new ItemsToLineTournaments()
                    {
                        sportID = SportSelectedItem.ID,
                        countryID = value.ID,
                        countryName = value.text
                    };
                    NavigationHandler.NavigateToView(typeof(LineTournamentsView), true, false, null, null, itemsToLineTournaments);
                    OnPropertyChanged("");
                }
            }
        }
    }
}
