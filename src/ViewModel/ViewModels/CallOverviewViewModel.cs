/*
 * Shows the router's call list. Each Call from DataService is wrapped in a CallViewModel and
 * marked as blocked when its number appears in a barring phone book, and the list is grouped
 * behind one preset filter per CallType. Shared loading and filtering members are inherited from
 * CallLoadingBaseViewModel; this class supplies the filters, the per-item filter test, the
 * per-type counts and the rebuild of the list. RefreshViewModels creates the view models off the
 * UI thread, then does every collection update through the dispatcher and finishes with the counts
 * and the filter refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using AbCommons.Commands;
using AbLanguage;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using PS.FritzBox.API.FritzBox;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;

namespace RouterGuard.ViewModel.ViewModels;

public class CallOverviewViewModel : CallLoadingBaseViewModel<CallViewModel, CallType>
{
    private readonly MainViewModel _mainViewModel;
    /// <summary>
    /// Creates one CallViewModel per Call; RefreshViewModels calls it on a thread-pool thread, not
    /// on the UI thread.
    /// </summary>
    private readonly Func<Call, CallViewModel> _callFactory;

    /// <summary>
    /// Back reuses the main view model's view-selection command instead of defining its own.
    /// </summary>
    public ICommand BackCommand => _mainViewModel.SelectViewCommand;
    public ICommand ClearCallListCommand { get; }

    /// <summary>
    /// The base is given both Calls and BarringCalls, so a change to the barring phone books also
    /// rebuilds the list and its IsBlocked flags; the list starts with the newest call first.
    /// </summary>
    public CallOverviewViewModel(IAbLog log, IMessageHub messageHub,
        DataService dataService, Func<Call, CallViewModel> callFactory, Language language,
        MainViewModel mainViewModel, Dispatcher dispatcher) : base(log, messageHub, dispatcher, dataService, language,
        new List<DataType> { DataType.Calls, DataType.BarringCalls }, "CallOverviewView",
        new SortDescription("CallTime", ListSortDirection.Descending))
    {
        _callFactory = callFactory;
        _mainViewModel = mainViewModel;
        ClearCallListCommand = new RelayCommand(ClearCallList);
    }
    
    /// <summary>
    /// <see cref="CallLoadingBaseViewModel{VM, T}.PrepareFilterViewModels"/>
    /// </summary>
    protected override List<BasePresetFilterTypeViewModel<CallType>> PrepareFilterViewModels()
    {
        var presetFilterTypeViewModels = new List<BasePresetFilterTypeViewModel<CallType>>();

        // General - CallPresetFilterTypes, all enabled and initial active
        foreach (var callType in Enum.GetValues(typeof(CallType)).Cast<CallType>())
        {
            presetFilterTypeViewModels.Add(new CallTypePresetFilterTypeViewModel(callType, true, PresetFilterTypeChanged));
        }
        
        return presetFilterTypeViewModels;
    }
    
    /// <summary>
    /// <see cref="CallLoadingBaseViewModel{VM, T}.ViewModels_Filter"/>
    /// </summary>
    protected override void ViewModels_Filter(object sender, FilterEventArgs e)
    {
        var vm = e.Item as CallViewModel;
        // A call passes if at least one active filter covers its CallType, and everything passes
        // while there is no filter list. Example: with Missed off and all others on, a Missed call
        // is hidden because only the Missed filter shows that type.
        e.Accepted = _presetFilterTypeViewModels?.Any(pft => pft.ShowType(vm.CallType) && pft.IsActive) ?? true;
    }
    
    protected override void RefreshPresetFilterTypeViewModels()
    {
        // reset count
        foreach (var vm in _presetFilterTypeViewModels)
        {
            // Counts come from the whole ViewModelSource, not the filtered view, so a filter keeps
            // showing its count while it is switched off.
            vm.UpdateCount(ViewModelSource.Count(x => vm.ShowType(x.CallType)));
        }
        _presetFilterTypeViewModelsCollectionSource.View.Refresh();
    }

    protected override void RefreshViewModels()
    {
        // Building the view models runs on the thread pool; only the continuation touches
        // ViewModelSource, and it goes through the dispatcher because the bound collections belong
        // to the UI thread.
        Task.Run(() =>
        {
            var viewModels = new List<CallViewModel>();
            foreach (var call in _dataService.Calls)
            {
                viewModels.Add(_callFactory(call));
            }
            return viewModels;
        }).ContinueWith(task =>
        {
            _dispatcher.Invoke(() =>
            {
                ViewModelSource.Clear();
                var blockedNumbers = new List<string>();
                // Numbers from every barring phone book that has contacts are pooled and
                // deduplicated; with no books the list stays empty and no call is blocked.
                if (_dataService.BarringPhoneBooks is not null)
                {
                    foreach (var phoneBook in _dataService.BarringPhoneBooks.Where(x => x.Contacts is not null))
                    {
                        blockedNumbers.AddRange(phoneBook.Contacts.Select(x => x.Telephony.Number.Value).ToList());
                    }
                    blockedNumbers = blockedNumbers.Distinct().ToList();
                }
                
                // IsBlocked is set before the items are added, so each item appears already
                // flagged.
                task.Result.ForEach(x => { x.IsBlocked = IsBlocked(x, blockedNumbers); });
                foreach (var viewModel in task.Result)
                {
                    ViewModelSource.Add(viewModel);
                }

                ViewModels.Refresh();

                // Counts are recomputed only after the new items are in, then the filter is
                // reapplied and the busy flag is cleared last.
                RefreshPresetFilterTypeViewModels();
                PresetFilterTypeChanged();

                IsReading = false;
            });
        });
    }

    /// <summary>
    /// Matching is exact string equality against the remote side: Caller or CallerNumber for
    /// incoming-type calls, Called or CalledNumber for outgoing-type calls. Example: blocked
    /// "0301234" matches an incoming call whose CallerNumber is "0301234", but not an outgoing call
    /// unless Called or CalledNumber equals it. Call types not listed below never count as blocked.
    /// </summary>
    private static bool IsBlocked(CallViewModel callViewModel, List<string> blockedNumbers)
    {
        if (blockedNumbers.Count == 0)
        {
            return false;
        }

        foreach (var blockedNumber in blockedNumbers)
        {
            switch (callViewModel.CallType)
            {
                case CallType.Incoming:
                case CallType.Missed:
                case CallType.ActiveIncoming:
                case CallType.RejectedIncoming:
                    if (blockedNumber == callViewModel.Caller || blockedNumber == callViewModel.CallerNumber)
                    {
                        return true;
                    }
                    break;
                case CallType.Outgoing:
                case CallType.ActiveOutgoing:
                    if (blockedNumber == callViewModel.Called || blockedNumber == callViewModel.CalledNumber)
                    {
                        return true;
                    }
                    break;
            }
        }

        return false;
    }

    /// <summary>
    /// Only logs and publishes a ClearCallList message; ViewModelSource is not touched here.
    /// </summary>
    private void ClearCallList(object _)
    {
        _log.Info("[CMD] Clearing call list");
        _messageHub.Publish(new ClearCallList());
    }
}
