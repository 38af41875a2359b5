/*
 * Base for list views that rebuild their rows after new data. DataRefreshed marks the view stale
 * only for its own data types, and the rebuild runs at once if the view is active, or later when
 * an ActiveMainViewViewChanged message names it. Rows in ViewModelSource are shown through a
 * sorted, filtered view, and a second view of preset filter items drives that filter and the reset
 * button. Derived classes supply the presets, the filter test and the two rebuild steps through
 * virtual hooks.
 */
using AbLanguage;
using AbLanguage.Model;
using AbLog.Commons.Interfaces;
using AbCommons.Commands;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace RouterGuard.ViewModel.ViewModels {
	public class CallLoadingBaseViewModel <VM, T> : RouterGuardBaseViewModel {
		protected readonly DataService                                                  _dataService;
		protected readonly Dispatcher                                                   _dispatcher;
		protected readonly Language                                                     _language;

		protected readonly CollectionViewSource                                         _presetFilterTypeViewModelsCollectionSource         = new CollectionViewSource();
		protected readonly ObservableCollection<BasePresetFilterTypeViewModel<T>>       _presetFilterTypeViewModels                         = new ObservableCollection<BasePresetFilterTypeViewModel<T>>();
		private            readonly CollectionViewSource                                _viewModelCollectionSource                          = new CollectionViewSource();
		private            readonly IEnumerable<DataType>                               _dataTypes;
		private            readonly String                                              _viewName;

		/// <summary>
		/// Starts true and is set back to true on Disconnect; nothing in this class sets it to
		/// false.
		/// </summary>
		private            Boolean                                                      _isReading                                          = true;
		/// <summary>
		/// Set when matching data arrives and cleared only at the end of Refresh, so data that
		/// arrives while another view is shown is loaded on the next switch to this one.
		/// </summary>
		private            Boolean                                                      _viewNeedsRefreshing;
		/// <summary>
		/// Starts false, so no refresh runs until a view-changed message names this view.
		/// </summary>
		private            Boolean                                                      _viewIsActive;

		public ObservableCollection<VM>                          ViewModelSource                        { get; set; } = new ObservableCollection<VM>();
		/// <summary>
		/// Counts presets whose IsActive is false: with three presets at true, false, false the
		/// result is 2 and ShowResetFilterButton is true, and after ResetFilter they become 0 and
		/// false.
		/// </summary>
		public int                                               ActiveFilterCount                      => _presetFilterTypeViewModels.Count(x => !x.IsActive);
		public Boolean                                           ShowResetFilterButton                  => _presetFilterTypeViewModels.Any(x => !x.IsActive);
		public ICollectionView                                   PresetFilterTypes                      => _presetFilterTypeViewModelsCollectionSource.View;
		public ICollectionView                                   ViewModels                             => _viewModelCollectionSource.View;
		public Boolean                                           IsReading                              { get => _isReading;       set => SetProperty(ref _isReading, value); }
		public ICommand                                          ResetFilterCommand                     { get; }

		public CallLoadingBaseViewModel(IAbLog log, IMessageHub messageHub, Dispatcher dispatcher, DataService dataService, Language language, IEnumerable<DataType> dataTypes, string viewName, SortDescription sortDescription) : base(log, messageHub) {
			_dispatcher                     = dispatcher;
			_dataService                    = dataService;
			_language                       = language;
			_dataTypes                      = dataTypes;
			_viewName                       = viewName;

			// The hub subscriptions were made by the base constructor before these fields are
			// assigned.
			_viewModelCollectionSource.Source                                              = ViewModelSource;
			_viewModelCollectionSource.SortDescriptions.Add(sortDescription);
			// The base filter handler leaves FilterEventArgs.Accepted at its default of true, so
			// every row passes until a derived class overrides it.
			_viewModelCollectionSource.Filter                                              += ViewModels_Filter;

			_presetFilterTypeViewModelsCollectionSource.Source                             = _presetFilterTypeViewModels;
			// Sorts by a property of this name on each preset item, so the item type must expose
			// it.
			_presetFilterTypeViewModelsCollectionSource.SortDescriptions.Add(new SortDescription("PresetFilterTypeString", ListSortDirection.Ascending));

			// Calls the virtual PrepareFilterViewModels from this constructor, so an override runs
			// before the derived constructor body.
			InitPresetFilterViewModels();

			_language.LanguageChanged                                                      += LanguageChanged;
			ResetFilterCommand                                                             = new RelayCommand(ResetFilter);
		}

		protected override void SubscribeToMessages() {
			_messageHub.Subscribe<DataRefreshed>(DataRefreshed);
			_messageHub.Subscribe<Disconnect>(Disconnect);
			_messageHub.Subscribe<ActiveMainViewViewChanged>(ActiveViewChanged);

			base.SubscribeToMessages();
		}

		protected void ActiveViewChanged(ActiveMainViewViewChanged amvvc) {
			// The pending refresh runs before the view is marked active, and a message for another
			// view clears only the active flag and leaves the pending flag set.
			if (amvvc.ActiveViewName.Equals(_viewName)) {
				if(_viewNeedsRefreshing) {
					Refresh();
				}

				_viewIsActive = true;
			} else {
				_viewIsActive = false;
			}
		}

		private void DataRefreshed(DataRefreshed obj) {
			if (_dataTypes.Any(x => x == obj.DataType)) {
				_viewNeedsRefreshing = true;

				if (_viewIsActive) {
					Refresh();				
				}
			}
		}

		private void Disconnect(Disconnect obj) {
			// Invoke blocks the sending thread until the UI thread has cleared the rows; the
			// pending-refresh flag is left as it is.
			_dispatcher.Invoke(() => {
				ViewModelSource.Clear();
				ViewModels.Refresh();
				IsReading = true;
			});
		}

		private void InitPresetFilterViewModels() {
			foreach (var item in PrepareFilterViewModels()) {
				_presetFilterTypeViewModels.Add(item);
			}
		}

		/// <summary>
		/// Diese Methode dient als Basis um die Filter zu implementieren.
		/// </summary>
		/// <returns>Eine Liste mit den zu initialisierenden Filtern.</returns>
		protected virtual List<BasePresetFilterTypeViewModel<T>> PrepareFilterViewModels() {
			// With no presets, ActiveFilterCount is 0 and the reset button stays hidden.
			return new List<BasePresetFilterTypeViewModel<T>>{};
		}

		/// <summary>
		/// Refreshing the view runs ViewModels_Filter again for every row, and the two
		/// notifications let bindings read the new count and button state.
		/// </summary>
		protected void PresetFilterTypeChanged() {
			ViewModels.Refresh();
			InvokePropertyChanged(nameof(ActiveFilterCount));
			InvokePropertyChanged(nameof(ShowResetFilterButton));
		}

		protected virtual void LanguageChanged(LanguageMeta newLanguage) {
			InvokePropertyChanged(nameof(ActiveFilterCount));
			PresetFilterTypeChanged();

			// Applies the sort by PresetFilterTypeString again after the language switch.
			_presetFilterTypeViewModelsCollectionSource.View.Refresh();
		}

		private void ResetFilter(Object obj) {
			foreach (var item in _presetFilterTypeViewModels) {
				// Turns every preset back on, then refreshes once after the loop instead of once
				// per item.
				item.IsActive = true;
			}

			PresetFilterTypeChanged();
		}

		/// <summary>
		/// Prüft, ob das aktuelle ViewModel eines Eintrags zum Filter gehört.
		/// </summary>
		protected virtual void ViewModels_Filter(object sender, FilterEventArgs e) {
		}

		/// <summary>
		/// Löscht alle Filter ViewModels und erstellt sie neu
		/// </summary>
		protected virtual void RefreshPresetFilterTypeViewModels() {
			
		} 

		/// <summary>
		/// Löscht alle ViewModels und erstellt sie neu.
		/// </summary>
		protected virtual void RefreshViewModels() {
			
		}

		/// <summary>
		/// Invoke is used because messages may arrive off the UI thread, while the collections are
		/// bound to the UI. The order matters: the rows are rebuilt, then the filters, then the
		/// view is filtered again, and only after that is the pending flag cleared. The rows are
		/// rebuilt on a background task, which clears IsReading once they are in place.
		/// </summary>
		private void Refresh() {
			_dispatcher.Invoke(() => {
				RefreshViewModels();
				RefreshPresetFilterTypeViewModels();
				PresetFilterTypeChanged();
				_viewNeedsRefreshing = false;
			});
		}
	}
}
