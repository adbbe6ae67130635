/*
 * Lists the sports for the stored language: the constructor formats the sports URL and registers
 * RefreshCollection as a task, and picking a sport opens LineCountriesView with that sport.
 */
using EvdaRen.Handlers;
using EvdaRen.Helpers;
using EvdaRen.Managers;
using EvdaRen.Models;
using EvdaRen.Settings;
using Xamarin.Forms;
using static EvdaRen.Models.SportItemModel;

namespace EvdaRen.ViewModels
{
    class LineSportsDataViewModel : AbstractLineDataViewModel<SportItemModel>
    {
        public override uint RefreshCollectionTaskID { get; set; }

        public LineSportsDataViewModel()
        {
            Url = string.Format(WebSettings.DordanexBetsSystemUrls.SPORTS_ITEMS_URL, Application.Current.Properties["Language"]);
            RefreshCollectionTaskID = TaskManager.Instance.RegisterTask(RefreshCollection, true, false, false);
        }

        /// <summary>
        /// The getter always returns null, so no selection sticks. The empty-name notice makes
        /// bindings reread it, and the same sport can be picked again.
        /// </summary>
        public override SportItemModel SelectedItem
        {
            get => null;
            set
            {
                if (value != null && value is SportItemModel item)
                {
                    NavigationHandler.NavigateToView(typeof(Views.LineCountriesView), true, false, null, null, item);
                    OnPropertyChanged(string.Empty);
                }
            }
        }
    }
}
