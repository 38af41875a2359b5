using System.Windows.Input;
using AbCommons.Commands;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;

namespace RouterGuard.ViewModel.ViewModels.Dialogs;

/// <summary>
/// The router does not log Wi-Fi devices in detail, so new devices may go unnoticed; the switch is
/// on the router's log page.
/// </summary>
public class ExtendedWifiLoggingDialogViewModel : BaseDialogViewModel
{
    private const string _routerLogPage = "log";

    private readonly StorageService _storageService;
    private readonly ActiveFritzBoxService _activeFritzBoxService;

    public string ModelName => _activeFritzBoxService.ModelName;

    /// <summary>
    /// Read when the dialog closes; true stops the warning for this router.
    /// </summary>
    public bool DoNotShowAgain { get; set; }

    public ICommand OpenRouterCommand { get; }
    public ICommand ShowFaqCommand { get; }

    public ExtendedWifiLoggingDialogViewModel(IAbLog log, IMessageHub messageHub, StorageService storageService, ActiveFritzBoxService activeFritzBoxService) : base(log, messageHub, DialogType.ExtendedWifiLogging)
    {
        _storageService = storageService;
        _activeFritzBoxService = activeFritzBoxService;

        OpenRouterCommand = new RelayCommand(x =>
        {
            Close();
            _messageHub.Publish(new OpenRouterLink(_routerLogPage));
        });
        ShowFaqCommand = new RelayCommand(x =>
        {
            Close();
            _messageHub.Publish(new ShowFaqEntry(FaqType.ExtendedWifiLogging, ViewContainer.MainView));
        });
    }

    protected override void Close()
    {
        if (DoNotShowAgain)
        {
            _storageService.WriteShowExtendedWifiLoggingDisabledWarning(false);
        }

        base.Close();
    }
}
