/*
 * Gives XAML one property per view model. Each getter calls GetCorrectViewModel, which resolves
 * the type from the Autofac container in ViewModelContainer at run time, or builds a plain
 * instance with Activator when the designer is running. As an ISupportInitialize object declared
 * in markup, it gets EndInit from the XAML loader after its properties are assigned, so the
 * container must be set in the markup itself. Nothing is cached here: every property read resolves
 * again, and whether the same instance comes back depends on the container's registrations.
 */
using Autofac;
using RouterGuard.ViewModel.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using IContainer = Autofac.IContainer;

namespace RouterGuard.ViewModel.Locator {
	/// <summary>
	/// This class serves as a view model locator.
	/// </summary>
	public class ViewModelLocator : DependencyObject, ISupportInitialize {
		/// <summary>
		/// Registered with no metadata, so the value is null until assigned, and EndInit rejects
		/// that.
		/// </summary>
		public    static readonly DependencyProperty ViewModelContainerProperty  = DependencyProperty.Register("ViewModelContainer", typeof(IContainer), typeof(ViewModelLocator));
		/// <summary>
		/// Used only by IsInDesignMode, as the object passed to the designer check.
		/// </summary>
		private   readonly      DependencyObject     _dummy                       = new DependencyObject();

		public IContainer         ViewModelContainer          { get => (IContainer)GetValue(ViewModelContainerProperty); set => SetValue(ViewModelContainerProperty, value); }

		public MainWindowViewModel MainWindowViewModel         => GetCorrectViewModel<MainWindowViewModel,        MainWindowViewModel>();
		public SearchAnimationViewModel SearchAnimationViewModel => GetCorrectViewModel<SearchAnimationViewModel,        SearchAnimationViewModel>();
		public FritzBoxSelectionViewModel FritzBoxSelectionViewModel => GetCorrectViewModel<FritzBoxSelectionViewModel,        FritzBoxSelectionViewModel>();
		public MainViewModel MainViewModel         => GetCorrectViewModel<MainViewModel,        MainViewModel>();
		public LoginViewModel LoginViewModel         => GetCorrectViewModel<LoginViewModel,        LoginViewModel>();
		public DashboardViewModel DashboardViewModel         => GetCorrectViewModel<DashboardViewModel,        DashboardViewModel>();
		public FritzBoxSettingsViewModel FritzBoxSettingsViewModel         => GetCorrectViewModel<FritzBoxSettingsViewModel,        FritzBoxSettingsViewModel>();
		public LogOverviewViewModel LogOverviewViewModel         => GetCorrectViewModel<LogOverviewViewModel,        LogOverviewViewModel>();
		public CallOverviewViewModel CallOverviewViewModel         => GetCorrectViewModel<CallOverviewViewModel,        CallOverviewViewModel>();
		public CallBarringOverViewModel CallBarringOverViewModel         => GetCorrectViewModel<CallBarringOverViewModel,        CallBarringOverViewModel>();
		public SettingsViewModel SettingsViewModel         => GetCorrectViewModel<SettingsViewModel,        SettingsViewModel>();
		public FaqViewViewModel FaqViewViewModel         => GetCorrectViewModel<FaqViewViewModel,        FaqViewViewModel>();
		public NotificationOverviewViewModel NotificationOverviewViewModel         => GetCorrectViewModel<NotificationOverviewViewModel,        NotificationOverviewViewModel>();
		public WifiOverviewViewModel WifiOverviewViewModel         => GetCorrectViewModel<WifiOverviewViewModel,        WifiOverviewViewModel>();
		public NotificationSettingsViewModel NotificationSettingsViewModel         => GetCorrectViewModel<NotificationSettingsViewModel,        NotificationSettingsViewModel>();
		public DeviceWhitelistSettingsViewModel DeviceWhitelistSettingsViewModel         => GetCorrectViewModel<DeviceWhitelistSettingsViewModel,        DeviceWhitelistSettingsViewModel>();
		
		/// <summary>
		/// T is the type asked of the container and U the concrete type built in design mode; the U
		/// : T constraint lets U be returned as T. Activator.CreateInstance&lt;U&gt; needs a public
		/// parameterless constructor on U.
		/// </summary>
		public T GetCorrectViewModel<T, U>() where T : class where U: T {
			if (IsInDesignMode()) {
				return Activator.CreateInstance<U>();
			} else {
				// Resolve<T> throws if T has no registration in the container.
				return ViewModelContainer.Resolve<T>();
			}
		}

		public void BeginInit() {

		}

		public void EndInit() {
			// This check also runs in design mode.
			if (ViewModelContainer == null) {
				throw new ArgumentException("Please set the ViewModelContainer dependency in ViewModelContainer");
			}
		}

		private bool IsInDesignMode() {
			return DesignerProperties.GetIsInDesignMode(_dummy);
		}
	}
}
