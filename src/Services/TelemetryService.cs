/*
 * Logs each LogTelemetry message from the hub and passes its fields on to the DrabeRex facade as a
 * local event.
 */
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Messages;

namespace RouterGuard.Services;

public class TelemetryService
{
    private readonly IAbLog _log;
    private readonly IMessageHub _messageHub;

    public TelemetryService(IAbLog log, IMessageHub messageHub)
    {
        _log = log;
        _messageHub = messageHub;

        SubscribeToMessages();
    }

    private void SubscribeToMessages()
    {
        _messageHub.Subscribe<LogTelemetry>(LogTelemetry);
    }

    private void LogTelemetry(LogTelemetry obj)
    {
        var category = obj.Category;
        var action = obj.Action;
        var label = obj.Label;
        var value = obj.Value;
        var nonInteractive = obj.NonInteractive;

        // The label part appears only when a label is set. For example, "Settings", "Open", "tab"
        // and 2 give "Settings : Open : tab=2".
        _log?.Info(category + " : " + action
            + (string.IsNullOrEmpty(label) ? "" : string.Format(" : {0}={1}", label, value)));
        DrabeRex.DrabeRexFacade.AddLocalEventTelemetry(category, action, label, value, null, nonInteractive);
    }
}
