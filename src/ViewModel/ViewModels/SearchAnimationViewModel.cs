using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using System;
using System.Windows.Threading;

namespace RouterGuard.ViewModel.ViewModels
{
    /// <summary>
    /// View model class for the search animation view.
    /// </summary>
    public class SearchAnimationViewModel : RouterGuardBaseViewModel
    {
        /// <summary>
        /// The minimum search animation time in milliseconds.
        /// </summary>
        private const int _minimumSearchAnimationTime = 4000;

        /// <summary>
        /// The interval for updating the search animation.
        /// </summary>
        private const int _searchAnimationInterval = 100;
        private DispatcherTimer _dispatcherTimer;
        private bool _selectionViewShown;
        private bool _deviceSearchOngoing;
        private bool _deviceFound;
        private bool _minimumSearchAnimationTimeUp;

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchAnimationViewModel"/> class.
        /// </summary>
        /// <param name="log">The logging service.</param>
        /// <param name="messageHub">The message hub for inter-component communication.</param>
        public SearchAnimationViewModel(IAbLog log, IMessageHub messageHub) : base(log, messageHub)
        {
        }

        /// <summary>
        /// Subscribes to necessary messages to handle search animation events.
        /// </summary>
        protected override void SubscribeToMessages()
        {
            _messageHub.Subscribe<DeviceFound>(DeviceFound);
            _messageHub.Subscribe<DeviceSearchFinished>(SearchFinished);
            _messageHub.Subscribe<DeviceSearchRequested>(e => { ShowSearchAnimation(); });
        }

        /// <summary>
        /// Activates the search animation.
        /// </summary>
        private void ShowSearchAnimation()
        {
            // Repeated search requests while a search is running are ignored, so the timer and the
            // switch to the animation view start only once per search.
            if (!_deviceSearchOngoing)
            {
                _deviceSearchOngoing = true;
                // Reset so that a device found in an earlier search cannot end this animation
                // early.
                _deviceFound = false;
                StartSearchAnimationTimer();
                _messageHub.Publish(new SwitchView("SearchAnimationView", ViewContainer.MainWindow));
            }
        }

        /// <summary>
        /// Handles the event when a FRITZ!Box device is found.
        /// </summary>
        /// <param name="obj">The event data.</param>
        private void DeviceFound(DeviceFound obj)
        {
            _deviceFound = true;
            // Before the minimum time is up, the timer tick shows the selection view instead. A
            // found device therefore never cuts the animation below 4000 ms.
            if (_minimumSearchAnimationTimeUp)
            {
                ShowSelectionView();
            }
        }

        /// <summary>
        /// Handles the event when a device search is finished.
        /// </summary>
        /// <param name="obj">The event data.</param>
        private void SearchFinished(DeviceSearchFinished obj)
        {
            // A finished search switches at once, even before the minimum time is up and even when
            // no device was found.
            _deviceSearchOngoing = false;
            ShowSelectionView();
        }

        /// <summary>
        /// Starts the timer for the search animation.
        /// </summary>
        private void StartSearchAnimationTimer()
        {
            _minimumSearchAnimationTimeUp = false;
            // Cleared so that ShowSelectionView can publish its view switch again for this search.
            _selectionViewShown = false;

            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
            _dispatcherTimer = new DispatcherTimer();
            _dispatcherTimer.Tick += (sender, e) =>
            {
                if (stopWatch.ElapsedMilliseconds >= _minimumSearchAnimationTime)
                {
                    // The stopwatch is stopped on the first tick past the limit only. The flag
                    // stays set so that DeviceFound can switch straight away from then on.
                    if (!_minimumSearchAnimationTimeUp)
                    {
                        _minimumSearchAnimationTimeUp = true;
                        stopWatch.Stop();
                    }
                    // Without a device the ticks keep running until SearchFinished or a
                    // DeviceFound message switches the view.
                    if (_deviceFound)
                    {
                        ShowSelectionView();
                    }
                }
            };
            _dispatcherTimer.Interval = new TimeSpan(_searchAnimationInterval);
            _dispatcherTimer.Start();
            stopWatch.Start();
        }

        /// <summary>
        /// Displays the FRITZ!Box selection view.
        /// </summary>
        private void ShowSelectionView()
        {
            _log?.Debug("Switch to view 'FritzBoxSelectionView'");
            // DeviceFound, SearchFinished and timer ticks can all reach this method for one
            // search. The guard makes the switch happen once.
            if (!_selectionViewShown)
            {
                _messageHub.Publish(new SwitchView("FritzBoxSelectionView", ViewContainer.MainWindow));
                // Stopping the timer here ends the ticks that would otherwise keep calling this
                // method.
                StopDispatcherTimer();
                _selectionViewShown = true;
            }
        }

        /// <summary>
        /// Stops the dispatcher timer for the search animation.
        /// </summary>
        private void StopDispatcherTimer()
        {
            _dispatcherTimer?.Stop();
            _dispatcherTimer = null;
        }
    }
}
