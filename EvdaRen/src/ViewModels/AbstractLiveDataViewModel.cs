/*
 * Fetches the live feed for the app's current language into a static Source and lets each derived
 * class build its own Collection from it through DisplayCollectionCommand. Construction queues the
 * first fetch on the main thread. RefreshData only reruns the display step over the Source already
 * held and does not fetch again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using EvdaRen.Handlers;
using EvdaRen.Managers;
using EvdaRen.Models;
using EvdaRen.Settings;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.ViewModels {
	internal abstract class AbstractLiveDataViewModel<T> : INotifyPropertyChanged, IRefreshable {
		/// <summary>
		/// Static in a generic class, so all instances with the same type argument share one
		/// Source, and any of them that fetches replaces it for the others.
		/// </summary>
		public static LiveDataModel Source { get; set; }

		public string Url { get; set; } = "";

		public AbstractLiveDataViewModel() {
			Url = string.Format(WebSettings.DordanexBetsSystemUrls.LIVE_URL, Application.Current.Properties["Language"]);
			// Started after construction: a response that is already there would otherwise show the
			// collection before the derived constructor has set what it filters by.
			Device.BeginInvokeOnMainThread(() => UpdateSourceCommand?.Execute(null));
		}
		
		private List<T> collection;
		public List<T> Collection {
			get { return collection; }
			set {
				// Null is ignored, so the bound collection keeps its last non-null list.
				if(value != null) {
					collection = value;
					OnPropertyChanged();
				}
			}
		}
		
		public virtual T SelectedItem { get; set; }
		
		public virtual ICommand RefreshDataCommand {
			get { return DisplayCollectionCommand; }
		}

		private async void UpdateSource() {
			try {
				string stringData = await ApiHandler.Instance.SendAsync(Url, HttpMethod.Get, null);
				Source = JsonConvert.DeserializeObject<LiveDataModel>(stringData);

				// An empty event array shows EmptyList without running the display step. A reply
				// that yields no Source or no LEvents throws, and the catch shows NoData.
				if(Source.LEvents.Length == 0) {
					NavigationHandler.ChangeCurrentViewState(States.EmptyList, null);
				} else {
					DisplayCollectionCommand?.Execute(null);
				}
			}
			catch {
				NavigationHandler.ChangeCurrentViewState(States.NoData, null);
			}
		}

		public ICommand UpdateSourceCommand {
			get {
				return new Command(UpdateSource);
			}
		}
		
		public virtual ICommand DisplayCollectionCommand { get; }
		
		public void RefreshData(params object[] data) {
			// Routes to DisplayCollectionCommand through RefreshDataCommand, so a derived class
			// that overrides either command changes what a refresh does.
			RefreshDataCommand?.Execute(null);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName = "") {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
