using System;
using System.Collections.ObjectModel;
using System.Linq;
using AbLanguage;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;

namespace RouterGuard.ViewModel.ViewModels;

/// <summary>
/// The help page: one entry per FaqType. A requested entry is selected and expanded, and the view
/// scrolls to the selection.
/// </summary>
public class FaqViewViewModel : RouterGuardBaseViewModel
{
    private FaqItemViewModel _selectedFaqItem;

    public ObservableCollection<FaqItemViewModel> FaqItems { get; }

    public FaqItemViewModel SelectedFaqItem
    {
        get => _selectedFaqItem;
        set => SetProperty(ref _selectedFaqItem, value);
    }

    public FaqViewViewModel(IAbLog log, IMessageHub messageHub, Language language) : base(log, messageHub)
    {
        // The extended Wi-Fi logging switch is on the router's log page.
        FaqItems = new ObservableCollection<FaqItemViewModel>(Enum.GetValues<FaqType>()
            .Select(x => new FaqItemViewModel(log, x, messageHub, openInUi: x == FaqType.ExtendedWifiLogging ? "log" : "")));

        language.LanguageChanged += (newLanguage) =>
        {
            foreach (var faqItem in FaqItems)
            {
                faqItem.LanguageChanged();
            }
        };
    }

    protected override void SubscribeToMessages()
    {
        _messageHub.Subscribe<ScrollToFaqEntry>(ScrollToFaqEntry);
    }

    private void ScrollToFaqEntry(ScrollToFaqEntry obj)
    {
        var faqItem = FaqItems.FirstOrDefault(x => x.Faq == obj.FaqType);
        if (faqItem != null)
        {
            faqItem.IsExpanded = true;
            // Raised even for the same item, so the view scrolls to it again.
            _selectedFaqItem = faqItem;
            InvokePropertyChanged(nameof(SelectedFaqItem));
        }
    }
}
