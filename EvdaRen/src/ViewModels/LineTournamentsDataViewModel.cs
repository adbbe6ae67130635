/*
 * Lists the tournaments of one sport and country and opens the matches list for the one picked.
 * The constructor builds the URL from the IDs in an ItemsToLineTournaments and registers the
 * refresh. The selection setter copies those IDs, adds the tournament's ID and name, and passes
 * the resulting ItemsToLineMatches to LineMatchesView.
 */
using EvdaRen.Handlers;
using EvdaRen.Helpers;
using EvdaRen.Models;
using EvdaRen.Settings;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    class LineTournamentsDataViewModel : AbstractLineDataViewModel<TournamentItemModel>
    {
        public ItemsToLineTournaments SportAndCountrySelectedItem { get; set; }
        public override uint RefreshCollectionTaskID { get; set; }

        /// <summary>
        /// Any other argument leaves Url and SportAndCountrySelectedItem unset and registers no
        /// refresh. For sport 4 and country 9 the appended text is "sport4/country9".
        /// </summary>
        public LineTournamentsDataViewModel(object item)
        {
            if (item is ItemsToLineTournaments info)
            {
                Url = string.Format(WebSettings.DordanexBetsSystemUrls.TOURNAMENTS_ITEMS_URL
                    + "sport" + info.sportID + "/country" + info.countryID,
                    Application.Current.Properties["Language"]);

                SportAndCountrySelectedItem = item as ItemsToLineTournaments;
                RefreshCollectionTaskID = TaskManager.Instance.RegisterTask(RefreshCollection, true, false, false);
            }
           
        }
        /// <summary>
        /// The getter always returns null, so the list never keeps a selection and the same
        /// tournament can be picked again.
        /// </summary>
        public override TournamentItemModel SelectedItem
        {
            get => null;
            set
            {
                if (value != null)
                {
                    var itemsToLineMatches = new ItemsToLineMatches()
                    {
                        sportID = SportAndCountrySelectedItem.sportID,
                        countryID = SportAndCountrySelectedItem.countryID,
                        tourneyID = value.ID,
                        tourneyName = value.tourneyName
                    };

                    NavigationHandler.NavigateToView(typeof(Views.LineMatchesView), true, false, null, null, itemsToLineMatches);
                    OnPropertyChanged(string.Empty);
                }
            }
        }
    }
}
