/*
 * Represents one FAQ entry for a FaqType. The title and description are looked up in the
 * application language by key, and the link is read from application resources. Two commands
 * either open that link through the shell or publish a request, via the message hub, to open a
 * router page. The owner must call LanguageChanged after a language switch so bindings fetch the
 * texts again.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;

namespace RouterGuard.ViewModel.ViewModels;

public class FaqItemViewModel : BaseViewModel
{
    /// <summary>
    /// Keys are built as prefix, FaqType member name and suffix; a member named Foo gives
    /// "RouterGuard.Faq.Foo.Title", ".Desc" and ".Link".
    /// </summary>
    private const string _translationPrefix = "RouterGuard.Faq.";

    private readonly IAbLog _log;
    private readonly FaqType _faq;
    private readonly string _openInUi;
    private readonly IMessageHub _messageHub;
    private bool _isExpanded;

    public FaqType Faq => _faq;
    public string Title => AbDefault.AbstractApplication.Language.GetTranslation(_translationPrefix + Enum.GetName(typeof(FaqType), _faq) + ".Title");
    public string Description => AbDefault.AbstractApplication.Language.GetTranslation(_translationPrefix + Enum.GetName(typeof(FaqType), _faq) + ".Desc");
    public string Link => Application.Current.FindResource(_translationPrefix + Enum.GetName(typeof(FaqType), _faq) + ".Link") as string;

    public bool IsExpanded { get => _isExpanded; set => SetProperty(ref _isExpanded, value); }
    public bool ShowLink { get; }
    public bool ShowOpenIn { get; }

    public ICommand OpenLinkCommand { get; }
    public ICommand OpenRouterCommand { get; }

    public FaqItemViewModel(IAbLog log, FaqType faq, IMessageHub messageHub, bool showLink = true, bool isExpanded = false, string openInUi = "")
    {
        _log = log;
        _faq = faq;
        _openInUi = openInUi;
        _messageHub = messageHub;
        
        ShowLink = showLink;
        IsExpanded = isExpanded;
        // The open-in-router command is offered only when a router UI target was given, and a
        // whitespace-only target counts as none.
        ShowOpenIn = !string.IsNullOrWhiteSpace(openInUi);

        OpenLinkCommand = new RelayCommand(OpenLink);
        OpenRouterCommand = new RelayCommand(OpenRouter);
    }

    /// <summary>
    /// Title, Description and Link are read fresh on each get, so raising their change
    /// notifications is enough to show the new language.
    /// </summary>
    public void LanguageChanged()
    {
        InvokePropertyChanged(nameof(Title));
        InvokePropertyChanged(nameof(Description));
        InvokePropertyChanged(nameof(Link));
    }

    private void OpenLink(object obj)
    {
        // Link is evaluated inside the try, so a failed resource lookup or a failure to start the
        // shell process is logged instead of reaching the command's caller.
        try
        {
            Process.Start(new ProcessStartInfo(Link) { UseShellExecute = true });
        }
        catch (Exception e)
        {
            _log?.Error("Error while opening FAQ link", e);
        }
    }

    private void OpenRouter(object obj)
    {
        // Only forwards the stored target; opening it is left to whichever handler receives
        // OpenRouterLink.
        _messageHub.Publish(new OpenRouterLink(_openInUi));
    }
}
