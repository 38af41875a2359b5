/*
 * Builds dialogs on request. Each CreateDialogMessage becomes a view paired with its view model,
 * and the finished control is published as a ShowDialogMessage for whatever displays it.
 * Subscription happens in Start rather than in the constructor, so requests published before the
 * container starts this service go unhandled.
 */
namespace RouterGuard.Services;

using System;
using System.Windows;
using System.Windows.Controls;
using AbDefault;
using AbLog.Commons.Interfaces;
using Autofac;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.View.Dialogs;
using RouterGuard.ViewModel;
using RouterGuard.ViewModel.ViewModels.Dialogs;

public class ShowDialogService : IStartable
{
	private readonly DataService _dataService;
	private readonly ActiveFritzBoxService _activeFritzBoxService;
	private readonly StorageService _storageService;
	private readonly IMessageHub _messageHub;
	private readonly IAbLog _log;

	public ShowDialogService(DataService dataService, StorageService storageService, ActiveFritzBoxService activeFritzBoxService, IMessageHub messageHub, IAbLog log)
	{
		_dataService = dataService;
		_activeFritzBoxService = activeFritzBoxService;
		_storageService = storageService;
		_messageHub = messageHub;
		_log = log;
	}

	public void Show(CreateDialogMessage showDialog)
	{
		// WPF controls must be created on the UI thread. Invoke runs the block there and holds the
		// publishing thread until it finishes.
		Application.Current.Dispatcher.Invoke(() =>
		{
			try
			{
				// WifiDisconnect and SetWifiPassphrase need the message to carry
				// DeviceConnectionType. A missing value throws, as does an unknown dialog type,
				// and both end in the catch below, so no dialog is shown.
				UserControl dialog = showDialog.DialogType switch
				{
					DialogType.CredentialError => CreateDialog<CredentialErrorDialogView>(new CredentialErrorDialogViewModel(_log, _messageHub)),
					DialogType.ConnectionError => CreateDialog<ConnectionErrorDialogView>(new ConnectionErrorDialogViewModel(_log, _messageHub)),
					DialogType.SystemInformation => CreateDialog<SystemInformationDialogView>(new SystemInformationDialogViewModel(_log, _messageHub)),
					DialogType.WifiDisconnect => CreateDialog<WifiDisconnectDialogView>(new WifiDisconnectDialogViewModel(_log, _messageHub, showDialog.DeviceConnectionType!.Value)),
					DialogType.FirmwareUpdate => CreateDialog<FirmwareUpdateDialogView>(new FirmwareUpdateDialogViewModel(_log, _messageHub)),
					DialogType.FirmwareUpdateRequired => CreateDialog<FirmwareUpdateRequiredDialogView>(new FirmwareUpdateRequiredDialogViewModel(_log, _messageHub)),
					DialogType.SetWifiPassphrase => CreateDialog<KeywordSetDialogView>(new KeywordSetDialogViewModel(_log, _messageHub, showDialog.DeviceConnectionType!.Value, _dataService)),
					DialogType.ExtendedWifiLogging => CreateDialog<ExtendedWifiLoggingDialogView>(new ExtendedWifiLoggingDialogViewModel(_log, _messageHub, _storageService, _activeFritzBoxService)),
					DialogType.RenameNetworkDevice => CreateDialog<RenameNetworkDeviceDialogView>(new RenameNetworkDeviceDialogViewModel(_log, _messageHub, _dataService, showDialog.MacAddress, showDialog.OldName)),
					_ => throw new NotSupportedException(nameof(DialogType)),
				};

				App.MessageHub.Publish(new ShowDialogMessage(showDialog.DialogType, dialog));
			}
			catch (Exception e)
			{
				// The exception is logged and swallowed, so the requester gets no sign that the
				// dialog was not created.
				AbstractApplication.Log.Error($"Exception at ShowDialogCommand.Execute (DialogType: {showDialog.DialogType})", e);
			}
		});
	}

	public static UserControl CreateDialog<T>(RouterGuardBaseViewModel viewModel) where T : UserControl, new()
	{
		// The view model becomes the DataContext, so the view's bindings resolve against it. T
		// must have a parameterless constructor.
		return new T { DataContext = viewModel };
	}

	public void Start()
	{
		_log?.Info("Storage Service started");
		this.SubscribeToMessages();
	}

	private void SubscribeToMessages()
	{
		_messageHub.Subscribe<CreateDialogMessage>(this.Show);
	}
}
