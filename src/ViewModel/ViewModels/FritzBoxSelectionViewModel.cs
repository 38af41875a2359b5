using AbCommons.Commands;
using AbLanguage;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace RouterGuard.ViewModel.ViewModels
{
    /// <summary>
    /// View model class for the FRITZ!Box selection view.
    /// </summary>
    public class FritzBoxSelectionViewModel : RouterGuardBaseViewModel
    {
        /// <summary>
        /// The dispatcher for UI thread access.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// Indicates whether a device search is ongoing.
        /// </summary>
        private bool _deviceSearchOngoing;

        /// <summary>
        /// The collection view source for detected FRITZ!Boxes, sorted by model name.
        /// </summary>
        public CollectionViewSource DetectedFritzBoxesCollectionViewSource { get; }

        /// <summary>
        /// Gets the number of columns for the uniform grid layout.
        /// </summary>
        public int UniformGridColumns
        {
            get
            {
                // With 0, 1 or 2 routers there is one column per router. With 3 or more the grid
                // is capped at 3 columns, so 5 routers fill 3 columns over two rows.
                if (DetectedFritzboxes.Count <= 2)
                {
                    return DetectedFritzboxes.Count;
                }
                return 3;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a device search is ongoing.
        /// </summary>
        public bool DeviceSearchOngoing
        {
            get
            {
                return _deviceSearchOngoing;
            }

            private set
            {
                SetProperty(ref _deviceSearchOngoing, value);
            }
        }

        /// <summary>
        /// Gets the command to select a FRITZ!Box.
        /// </summary>
        public ICommand SelectFritzBoxCommand
        {
            get;
        }

        /// <summary>
        /// Gets the command to select a FRITZ!Box manually.
        /// </summary>
        public ICommand SelectFritzBoxManuallyCommand
        {
            get;
        }

        /// <summary>
        /// Gets the command to refresh the FRITZ!Box list.
        /// </summary>
        public ICommand RefreshFritzBoxListCommand
        {
            get;
        }

        /// <summary>
        /// Gets the observable collection of detected FRITZ!Boxes.
        /// </summary>
        public ObservableCollection<FritzBoxViewModel> DetectedFritzboxes { get; } = new ObservableCollection<FritzBoxViewModel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FritzBoxSelectionViewModel"/> class.
        /// </summary>
        /// <param name="log">The logging service.</param>
        /// <param name="messageHub">The message hub for inter-component communication.</param>
        /// <param name="language">The language service.</param>
        /// <param name="dispatcher">The UI dispatcher.</param>
        public FritzBoxSelectionViewModel(IAbLog log, IMessageHub messageHub, Language language, Dispatcher dispatcher) : base(log, messageHub)
        {
            _dispatcher = dispatcher;

            SelectFritzBoxCommand = new RelayCommand(SelectFritzBox);
            SelectFritzBoxManuallyCommand = new RelayCommand(SelectFritzBoxManually);
            RefreshFritzBoxListCommand = new RelayCommand(RefreshFritzBoxList);

            DetectedFritzBoxesCollectionViewSource = new CollectionViewSource { Source = DetectedFritzboxes };
            DetectedFritzBoxesCollectionViewSource.SortDescriptions.Add(new SortDescription("ModelName", ListSortDirection.Ascending));
            // Each item is refreshed on a language change so that its translated texts follow the
            // new language.
            language.LanguageChanged += (newLanguage) =>
            {
                foreach (var fritzBox in DetectedFritzboxes)
                {
                    fritzBox.Refresh();
                }
            };
        }

        /// <summary>
        /// Subscribes to necessary messages to handle FRITZ!Box selection events.
        /// </summary>
        protected override void SubscribeToMessages()
        {
            _messageHub.Subscribe<DeviceFound>(DeviceFound);
            _messageHub.Subscribe<DeviceSearchStarted>(DeviceSearchStarted);
            _messageHub.Subscribe<DeviceSearchFinished>(DeviceSearchFinished);
        }

        /// <summary>
        /// Executes the command to refresh the FRITZ!Box list.
        /// </summary>
        /// <param name="obj">The command parameter.</param>
        private void RefreshFritzBoxList(object obj)
        {
            _log?.Info("[CMD] RefreshFritzBoxList clicked");
            _messageHub.Publish(new DeviceSearchRequested());
        }

        /// <summary>
        /// Executes the command to select a FRITZ!Box.
        /// </summary>
        /// <param name="obj">The command parameter.</param>
        private void SelectFritzBox(object obj)
        {
            _log?.Info("[CMD] SelectFritzBox clicked");
            if (obj is FritzBoxViewModel fritzBoxViewModel)
            {
                // An unsupported model opens the matching FAQ entry instead of the login view, and
                // no active router is set.
                if (fritzBoxViewModel.IsSupported)
                {
                    // The active router is published before the view switch, so the login view
                    // already has it when it is shown.
                    _messageHub.Publish(new SetActiveFritzBox(fritzBoxViewModel.FritzBox));
                    _messageHub.Publish(new SwitchView("LoginView", ViewContainer.MainWindow));
                }
                else
                {
                    _messageHub.Publish(new ShowFaqEntry(FaqType.SupportedDevice, ViewContainer.MainWindow));
                }
            }
        }

        /// <summary>
        /// Executes the command to select a FRITZ!Box manually.
        /// </summary>
        /// <param name="obj">The command parameter.</param>
        private void SelectFritzBoxManually(object obj)
        {
            _log?.Info("[CMD] SelectFritzBoxManually clicked");
            // The login form is cleared first so that manual entry does not start with values left
            // over from an earlier selection.
            _messageHub.Publish(new ClearLoginFormRequested());
            _messageHub.Publish(new SwitchView("LoginView", ViewContainer.MainWindow));
        }

        /// <summary>
        /// Handles the event when a FRITZ!Box device is found.
        /// </summary>
        /// <param name="obj">The event data.</param>
        private void DeviceFound(DeviceFound obj)
        {
            // Search messages can arrive on another thread. The bound collection is only changed
            // through the UI dispatcher.
            _dispatcher.Invoke(() =>
            {
                DetectedFritzboxes.Add(new FritzBoxViewModel(obj.Device));
                // The view is refreshed so that the new item takes its place in the model-name
                // sort.
                DetectedFritzBoxesCollectionViewSource.View.Refresh();
                // The column count depends on the number of items, so the binding is told after
                // every add.
                InvokePropertyChanged(nameof(UniformGridColumns));
            });
        }

        /// <summary>
        /// Handles the event when a device search is started.
        /// </summary>
        /// <param name="obj">The event data.</param>
        private void DeviceSearchStarted(DeviceSearchStarted obj)
        {
            _dispatcher.Invoke(() =>
            {
                // The list is emptied so that it only holds routers from the current search.
                DetectedFritzboxes.Clear();
                DeviceSearchOngoing = true;
            });
        }

        /// <summary>
        /// Handles the event when a device search is finished.
        /// </summary>
        /// <param name="obj">The event data.</param>
        private void DeviceSearchFinished(DeviceSearchFinished obj)
        {
            DeviceSearchOngoing = false;
        }
    }
}
