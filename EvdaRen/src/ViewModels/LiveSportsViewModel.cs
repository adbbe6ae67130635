/*
 * Lists each sport found in the live data and opens that sport's events view when one is picked.
 */
using EvdaRen.Handlers;
using EvdaRen.Models;
using EvdaRen.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using static EvdaRen.Models.LiveDataModel;

namespace EvdaRen.ViewModels
{
    class LiveSportsViewModel : AbstractLiveDataViewModel<SportItemModel>
    {
        public override System.Windows.Input.ICommand DisplayCollectionCommand
        {
            get => new Command(RefreshCollection);
        }


        /// <summary>
        /// Builds one SportItemModel per distinct sportID in Source.LEvents, named after the first
        /// event of that sport. Sports keep the order in which each first appears. An empty LEvents
        /// gives an empty list in the Normal state, while a null Source throws here and shows
        /// NoData.
        /// </summary>
        void RefreshCollection()
        {
            try
            {
                Collection = new List<SportItemModel>(Source.LEvents.GroupBy(i => i.sportID).
                                        Select(it => it.FirstOrDefault()).
                                        Select(i => new SportItemModel
                                        {
                                            ID = i.sportID,
                                            text = i.sportName
                                        }));

                NavigationHandler.ChangeCurrentViewState(States.Normal);
            }
            catch
            {
                NavigationHandler.ChangeCurrentViewState(States.NoData);
            }


        }

        /// <summary>
        /// Always reads as null, so a bound list's selection is cleared. A picked sport is passed
        /// to NavigateToView for LiveEventsView, and any exception is shown as a message with its
        /// text.
        /// </summary>
        public override SportItemModel SelectedItem
        {
            get => null;
            set
            {

                try
                {
                    if (value == null)
                        return;
                    else if (value != null)
                    {
                        NavigationHandler.NavigateToView(typeof(LiveEventsView), true, false, null, null, value);
                        OnPropertyChanged(string.Empty);
                    }
                }
                catch(Exception e)
                {
                    Handlers.MessageHandler.DisplayErrorDescOnly(e.Message);
                }

            }
        }

        public LiveSportsViewModel()
        {

        }
    }
}
