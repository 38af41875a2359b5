/*
 * Drives the main window's shell state: the selected view name, the panel background and blur
 * effect, a single dialog slot, and the visibility of titlebar and notification icons. Message hub
 * subscriptions feed it with view switches, FAQ requests, login state, dialog show and close
 * requests, and connection and notification events. Most of these handlers just raise
 * property-changed for computed properties so bindings read them again. Setting SelectedView
 * recomputes the background and titlebar visibility, and each dialog change re-evaluates the blur.
 * Close hides the main window and takes it off the taskbar, and ShowApplication brings it back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using AbCommons.Commands;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RouterGuard.ViewModel.ViewModels
{
    public class MainWindowViewModel : RouterGuardBaseViewModel
    {
        private readonly NotificationOverviewViewModel _notificationOverviewViewModel;
        private readonly ActiveFritzBoxService _activeFritzBoxService;
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Both brushes are looked up once from application resources; if a key is missing or holds
        /// another brush type, the field is null and PanelBackground becomes null for those views.
        /// </summary>
        private readonly LinearGradientBrush _gradientPanelBackground;
        private readonly SolidColorBrush _solidPanelBackground;
        /// <summary>
        /// The starting view is in the gradient set, so the constructor's UpdatePanelBackground
        /// picks the gradient brush.
        /// </summary>
        private string _selectedView = "SearchAnimationView";
        private bool _dialogVisible;
        private bool _isLoggingIn;
        /// <summary>
        /// Null until the first ShowDialog; CloseDialog does not clear it, so it keeps naming the
        /// last dialog shown.
        /// </summary>
        private DialogType? _dialogType;
        private Brush _panelBackground;
        private Effect _panelEffect;
        private UserControl _dialogView;

        public bool DialogVisible 
        { 
            get => _dialogVisible;
            set => SetProperty(ref _dialogVisible, value);
        }
        
        public UserControl DialogView 
        { 
            get => _dialogView;
            set => SetProperty(ref _dialogView, value);
        }

        public Brush PanelBackground
        {
            get => _panelBackground;
            set => SetProperty(ref _panelBackground, value);
        }

        public Effect PanelEffect
        {
            get => _panelEffect;
            set => SetProperty(ref _panelEffect, value);
        }


        public string SelectedView
        {
            get => _selectedView;
            // The background update and titlebar notification run on every assignment, even when
            // SetProperty sees an unchanged value.
            set
            {
                SetProperty(ref _selectedView, value);
                UpdatePanelBackground();
                InvokePropertyChanged(nameof(TitlebarIconsVisible));
            }
        }

        public MainViewModel MainViewModel { get; }

        public bool NotificationIconVisible => _activeFritzBoxService.IsConnected;

        /// <summary>
        /// Scans every notification for an unread one on each read; only the handlers that raise
        /// this property's change make bindings refresh it.
        /// </summary>
        public bool ShowNotificationIconMarker => _notificationOverviewViewModel.NotificationViewModelsSource.Any(x => !x.IsRead);

        /// <summary>
        /// For example, "LoginView" while a login is in progress gives false, and any view other
        /// than these two gives false.
        /// </summary>
        public bool TitlebarIconsVisible => SelectedView.Equals("FritzBoxSelectionView") || (SelectedView.Equals("LoginView") && !_isLoggingIn);

        public ICommand CloseCommand { get; }

        public ICommand MinimizeCommand { get; }

        public ICommand SelectViewCommand { get; }

        public MainWindowViewModel(IAbLog log, IMessageHub messageHub, MainViewModel mainViewModel, NotificationOverviewViewModel notificationOverviewViewModel, ActiveFritzBoxService activeFritzBoxService, Dispatcher dispatcher)
           : base(log, messageHub)
        {
            MainViewModel = mainViewModel;
            _notificationOverviewViewModel = notificationOverviewViewModel;
            _activeFritzBoxService = activeFritzBoxService;
            _dispatcher = dispatcher;
            _gradientPanelBackground = Application.Current.TryFindResource("Panel.Background.Gradient") as LinearGradientBrush;
            _solidPanelBackground = Application.Current.TryFindResource("Panel.Background") as SolidColorBrush;

            CloseCommand = new RelayCommand(Close);
            MinimizeCommand = new RelayCommand(Minimize);
            SelectViewCommand = new RelayCommand(SelectView);
            // DialogVisible is still false here, so SetBlurEffect leaves PanelEffect null.
            UpdatePanelBackground();
            SetBlurEffect();
            DialogVisible = false;
        }

        protected override void SubscribeToMessages()
        {
            _messageHub.Subscribe<LoginStateChanged>(LoginStateChanged);
            _messageHub.Subscribe<SwitchView>(SwitchView);
            _messageHub.Subscribe<ShowFaqEntry>(ShowFaqEntry);
            _messageHub.Subscribe<ShowApplication>(ShowApplication);
            _messageHub.Subscribe<ShowDialogMessage>(ShowDialog);
            _messageHub.Subscribe<CloseDialogMessage>(CloseDialog);
            // These handlers ignore the message content and only ask bindings to re-read the
            // connection state or unread flag.
            _messageHub.Subscribe<Connect>(obj => InvokePropertyChanged(nameof(NotificationIconVisible)));
            _messageHub.Subscribe<Disconnect>(obj => InvokePropertyChanged(nameof(NotificationIconVisible)));
            _messageHub.Subscribe<NotificationsDeleted>(obj => InvokePropertyChanged(nameof(ShowNotificationIconMarker)));
            _messageHub.Subscribe<NotificationRead>(obj => InvokePropertyChanged(nameof(ShowNotificationIconMarker)));
            _messageHub.Subscribe<NotificationShown>(obj => InvokePropertyChanged(nameof(ShowNotificationIconMarker)));
            // The history is loaded on StorageReady, before this handler runs.
            _messageHub.Subscribe<StorageReady>(obj => InvokePropertyChanged(nameof(ShowNotificationIconMarker)));
        }


        private void SelectView(object obj)
        {
            // A null parameter is ignored; a non-string parameter makes the cast throw.
            if (obj != null)
            {
                SelectedView = (string)obj;
            }
        }

        private void CloseDialog(CloseDialogMessage obj)
        {
            // A null type list closes any open dialog; otherwise it closes only if the current
            // dialog type is in the list. For example, a list of [A] while B is shown leaves B
            // open.
            if (obj.DialogTypes == null || (obj.DialogTypes != null && _dialogType != null && obj.DialogTypes.Contains(_dialogType.Value)))
            {     
                DialogView = null;
                DialogVisible = false;
                // Runs after DialogVisible is false, so the blur is removed.
                SetBlurEffect();
            }
        }

        private void ShowDialog(ShowDialogMessage obj)
        {
            // The existing dialog is not closed separately; it is just logged and then replaced
            // below.
            if (DialogView != null && _dialogType != null)
            {
                _log?.Warn($"Removed current Dialog '{_dialogType}' to show new Dialog '{obj.DialogType}'");
            }

            // Invoke runs the updates on the dispatcher's thread and waits for them before
            // returning.
            _dispatcher.Invoke(() =>
            {
                _dialogType = obj.DialogType;
                DialogView = obj.Dialog;
                DialogVisible = true;
                // Called last so it reads the new DialogVisible value and blurs the panel behind
                // the dialog.
                SetBlurEffect();
            });
        }

        private void UpdatePanelBackground()
        {
            // Only these three views use the gradient; every other view name, including unknown
            // ones, gets the solid brush.
            if (SelectedView == "FritzBoxSelectionView" || SelectedView == "SearchAnimationView" || SelectedView == "LoginView")
            {
                PanelBackground = _gradientPanelBackground;
            }
            else
            {
                PanelBackground = _solidPanelBackground;
            }
        }

        private void SetBlurEffect()
        {
            // A new box-kernel blur is created each time a dialog is shown.
            PanelEffect = DialogVisible ? new BlurEffect { KernelType = KernelType.Box } : null;
        }

        private void ShowApplication(ShowApplication obj)
        {
            BringMainWindowToFront();
            // The trial screen is requested only if App reports it has not been shown today.
            if (!App.TrialWasShownToday())
            {
                _messageHub.Publish(new ShowTrialScreen());
            }
        }

        private void LoginStateChanged(LoginStateChanged obj)
        {
            // Stored so TitlebarIconsVisible can hide the icons on the login view during a login.
            _isLoggingIn = obj.IsLoggingIn;
            InvokePropertyChanged(nameof(NotificationIconVisible));
            InvokePropertyChanged(nameof(TitlebarIconsVisible));
        }

        private void SwitchView(SwitchView obj)
        {
            // Requests aimed at other view containers are ignored.
            if (obj.ViewContainer == ViewContainer.MainWindow)
            {
                _log?.Info($"Switching MainWindow to '{obj.View}'...");
                SelectedView = obj.View;
            }
        }

        private void ShowFaqEntry(ShowFaqEntry obj)
        {
            if (obj.ViewContainer == ViewContainer.MainWindow)
            {
                _log?.Info($"Switching MainWindow to 'FaqView'...");
                // The view is switched before the scroll request is published, so the FAQ view is
                // selected when ScrollToFaqEntry goes out.
                SelectedView = "FaqView";
                _messageHub.Publish(new ScrollToFaqEntry(obj.FaqType));
            }
        }

        private void BringMainWindowToFront()
        {
            // Nothing is done if the window is already active; otherwise the restore runs on the
            // UI thread at Send priority.
            if (!Application.Current.MainWindow.IsActive)
            {
                Application.Current.Dispatcher.Invoke(() =>
                   {
                       Application.Current.MainWindow.ShowInTaskbar = true;
                       Application.Current.MainWindow.Visibility = Visibility.Visible;
                       Application.Current.MainWindow.Activate();
                       // Restoring undoes the Minimized state that Close sets.
                       SystemCommands.RestoreWindow(Application.Current.MainWindow);
                   }, System.Windows.Threading.DispatcherPriority.Send);
            }
        }

        private void Close(object obj)
        {
            // The application is not shut down; the window is minimized, collapsed and removed
            // from the taskbar, which BringMainWindowToFront reverses.
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
            Application.Current.MainWindow.Visibility = Visibility.Collapsed;
            Application.Current.MainWindow.ShowInTaskbar = false;
        }

        private void Minimize(object obj)
        {
            // The command parameter must be the Window itself; any other value does nothing.
            var window = obj as Window;
            if (window != null)
            {
                window.WindowState = WindowState.Minimized;
            }
        }
    }
}
