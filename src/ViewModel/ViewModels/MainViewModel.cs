using AbCommons.Commands;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace RouterGuard.ViewModel.ViewModels
{
    /// <summary>
    /// View model class for the main view.
    /// </summary>
    public class MainViewModel : RouterGuardBaseViewModel
    {
        /// <summary>
        /// The active FRITZ!Box service instance.
        /// </summary>
        private readonly ActiveFritzBoxService _activeFritzBoxService;

        /// <summary>
        /// The dispatcher for UI thread access.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        private bool _showNetworkChanged;
        private bool _isMonitoringActive;
        private string _selectedBarView;
        private string _selectedView;

        /// <summary>
        /// Gets or sets the selected bar view.
        /// </summary>
        public string SelectedBarView
        {
            get
            {
                return _selectedBarView;
            }

            set
            {
                SetProperty(ref _selectedBarView, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the network change hint is visible.
        /// </summary>
        public bool ShowNetworkChanged
        {
            get
            {
                return _showNetworkChanged;
            }

            set
            {
                SetProperty(ref _showNetworkChanged, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected view.
        /// </summary>
        public string SelectedView
        {
            get
            {
                return _selectedView;
            }

            set
            {
                SetProperty(ref _selectedView, value);
                // Only the three bar views move the bar selection. Other views, such as LoginView,
                // leave the bar on its last bar view.
                if (_barViewNames.Contains(SelectedView))
                {
                    SelectedBarView = SelectedView;
                }

                // The change is published on every assignment, even when the value did not change.
                _messageHub?.Publish(new ActiveMainViewViewChanged(_selectedView));
            }
        }

        /// <summary>
        /// Gets a value indicating whether monitoring is active.
        /// </summary>
        public bool IsMonitoringActive
        {
            get
            {
                return _isMonitoringActive;
            }

            private set
            {
                SetProperty(ref _isMonitoringActive, value);
            }
        }

        /// <summary>
        /// Gets the command to select a view.
        /// </summary>
        public ICommand SelectViewCommand
        {
            get;
        }

        /// <summary>
        /// Gets the command to toggle monitoring.
        /// </summary>
        public ICommand ToggleMonitoringCommand
        {
            get;
        }

        /// <summary>
        /// The list of bar view names.
        /// </summary>
        private readonly List<string> _barViewNames = new List<string>()
        {
            "DashboardView",
            "FaqView",
            "SettingsView"
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        /// <param name="log">The logging service.</param>
        /// <param name="messageHub">The message hub for inter-component communication.</param>
        /// <param name="activeFritzBoxService">The active FRITZ!Box service.</param>
        /// <param name="dispatcher">The UI dispatcher.</param>
        public MainViewModel(IAbLog log, IMessageHub messageHub, ActiveFritzBoxService activeFritzBoxService, Dispatcher dispatcher) : base(log, messageHub)
        {
            _activeFritzBoxService = activeFritzBoxService;
            _dispatcher = dispatcher;

            // DashboardView is a bar view, so this also sets the initial SelectedBarView.
            SelectedView = "DashboardView";

            SelectViewCommand = new RelayCommand(SelectView);
            ToggleMonitoringCommand = new RelayCommand(ToggleMonitoring);
        }

        /// <summary>
        /// Subscribes to necessary messages to handle view switching and monitoring state changes.
        /// </summary>
        protected override void SubscribeToMessages()
        {
            _messageHub.Subscribe<SwitchView>(SwitchView);
            _messageHub.Subscribe<ShowFaqEntry>(ShowFaqEntry);
            _messageHub.Subscribe<DataServiceStateChanged>(DataServiceStateChanged);
            _messageHub.Subscribe<StopRefreshingFritzBoxData>(StopRefreshingFritzBoxData);
        }

        /// <summary>
        /// Handles the event to stop refreshing FRITZ!Box data.
        /// </summary>
        /// <param name="stopRefreshingEvent">The stop refreshing event data.</param>
        private void StopRefreshingFritzBoxData(StopRefreshingFritzBoxData stopRefreshingEvent)
        {
            // Only a stop caused by leaving the network shows the hint. A stop by the user leaves
            // it as it is.
            if (stopRefreshingEvent.NotInNetwork)
            {
                ShowNetworkChanged = true;
            }
        }

        /// <summary>
        /// Executes the command to select a view.
        /// </summary>
        /// <param name="obj">The command parameter.</param>
        private void SelectView(object obj)
        {
            // A null parameter is ignored. Any other parameter must be a string, or the cast
            // throws.
            if (obj != null)
            {
                SelectedView = (string)obj;
            }
        }

        /// <summary>
        /// Executes the command to toggle monitoring.
        /// </summary>
        /// <param name="obj">The command parameter.</param>
        private void ToggleMonitoring(object obj)
        {
            // The command only requests the stop here. IsMonitoringActive changes when
            // DataServiceStateChanged arrives.
            if (IsMonitoringActive)
            {
                // False marks a stop by the user rather than a network loss, so the network change
                // hint is not shown.
                _messageHub.Publish(new StopRefreshingFritzBoxData(false));
                return;
            }

            if (_activeFritzBoxService.IsRouterReachable())
            {
                // The hint from an earlier network loss is hidden when monitoring starts again.
                ShowNetworkChanged = false;
                _messageHub.Publish(new StartRefreshingFritzBoxData());
            }
            else
            {
                _log.Info("Activating monitoring failed as router is not reachable.");
                // The value stays false, but the change is raised anyway so that a bound toggle
                // that the user switched on flips back.
                InvokePropertyChanged(nameof(IsMonitoringActive));
                _messageHub.Publish(new ShowNotification(NotificationType.NotInNetwork, null));
            }
        }

        /// <summary>
        /// Switches the main view to the specified view.
        /// </summary>
        /// <param name="obj">The view switch message.</param>
        private void SwitchView(SwitchView obj)
        {
            // Switches aimed at other containers, such as MainWindow, are ignored here.
            if (obj.ViewContainer == ViewContainer.MainView)
            {
                _log?.Info($"Switching MainView to '{obj.View}'...");
                SelectedView = obj.View;
            }
        }

        /// <summary>
        /// Shows the specified FAQ entry.
        /// </summary>
        /// <param name="obj">The FAQ entry message.</param>
        private void ShowFaqEntry(ShowFaqEntry obj)
        {
            // Only FAQ requests for the main view are handled. The scroll request is published
            // after the switch so that the FAQ view is selected when it scrolls.
            if (obj.ViewContainer == ViewContainer.MainView)
            {
                _log?.Info("Switching MainView to 'FaqView'...");
                SelectedView = "FaqView";
                _messageHub.Publish(new ScrollToFaqEntry(obj.FaqType));
            }
        }

        /// <summary>
        /// Handles changes to the data service state.
        /// </summary>
        /// <param name="obj">The state change message.</param>
        private void DataServiceStateChanged(DataServiceStateChanged obj)
        {
            // State changes can come from a background thread, so the bound property is set on the
            // UI dispatcher.
            _dispatcher.Invoke(() =>
            {
                // Every state other than Started counts as not monitoring.
                IsMonitoringActive = obj.ServiceState == ServiceState.Started;
            });
        }
    }
}
