/*
 * Loads a list of T from Url with a GET request, parses the JSON reply into ItemsList and sets the
 * view state to EmptyList, Normal or NoData from the outcome. A derived view model supplies
 * RefreshCollectionTaskID, and RefreshData restarts that task to rerun the load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using EvdaRen.Handlers;
using EvdaRen.Managers;
using EvdaRen.Resources;
using EvdaRen.Settings;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;
using System.Net.Http;

namespace EvdaRen.ViewModels {
	internal abstract class AbstractLineDataViewModel<T> : INotifyPropertyChanged, IRefreshable {
		public abstract uint RefreshCollectionTaskID { get; set; }
		public string Url { get; set; } = "";

		private List<T> itemsList;
		public virtual List<T> ItemsList {
			get { return itemsList; }
			set { itemsList = value; OnPropertyChanged(); }
		}

		public virtual T SelectedItem { get; set; }

		public virtual ICommand RefreshCollectionCommand {
			get {
				return new Command(RefreshCollection);
			}
		}

		/// <summary>
		/// This is async void so it can serve as a Command action; any exception, including a reply
		/// that does not parse, ends in the catch and shows NoData with the line-data error text.
		/// </summary>
		protected async void RefreshCollection() {
			try {
				string stringData = await ApiHandler.Instance.SendAsync(Url, HttpMethod.Get, null);

				// A null or empty reply keeps the previous ItemsList, so the check below can still
				// report Normal from earlier data.
				if(!string.IsNullOrEmpty(stringData)) {
					ItemsList = JsonConvert.DeserializeObject<List<T>>(stringData);
				}

				if(ItemsList == null || ItemsList.Count == 0) {
					NavigationHandler.ChangeCurrentViewState(States.EmptyList, null);
				} else {
					NavigationHandler.ChangeCurrentViewState(States.Normal, null);
				}
			}
			catch {
				NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorUnableToLoadLineData);
			}
		}

		public virtual void RefreshData(params object[] data) {
			TaskManager.Instance.RestartTask(RefreshCollectionTaskID);
		}
		
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Callers pass no name, so listeners get an empty property name, which bindings treat as
		/// every property having changed.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName = "") {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
