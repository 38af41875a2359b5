/*
 * Backs the blocked-numbers screen. It loads the entries of the barring phonebooks off the UI
 * thread into CallBarringViewModel items and filters them by barring type. It also lets the user
 * add or unblock numbers. Changes are not applied here: they go out as BlockNumbers and
 * UnblockNumbers messages on the hub, and this class only rebuilds its list in RefreshViewModels.
 * A temporary list makes a number submitted since the last reload count as a duplicate. The scam
 * number toggle reads and writes the shared AppSettings and announces each change with
 * AppSettingsChanged.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbLanguage;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using PS.FritzBox.API.FritzBox;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace RouterGuard.ViewModel.ViewModels
{
    public class CallBarringOverViewModel : CallLoadingBaseViewModel<CallBarringViewModel, CallBarringType>
    {
        /// <summary>
        /// Allows an optional leading plus, an optional digit group and an optional bracketed
        /// group, then a run of digits and separators that must end in a digit. The final part
        /// needs at least two characters. So "+49 (30) 1234" passes, while a single digit such as
        /// "5" or a number ending in a space fails.
        /// </summary>
        private static readonly Regex _telephoneRegex = new Regex(@"^\+?(\d[\d-. ]+)?(\([\d-. ]+\))?[\d-. ]+\d$");

        private readonly MainViewModel _mainViewModel;
        private readonly AppSettings _appSettings;
        private readonly Func<Contact, CallBarringViewModel> _callFactory;
        private string _newName;
        private string _newNumber;
        private bool _isUnblockAllEnable;
        private bool _isUnblockUserAddedEnable;
        private bool _isUnblockAutoAddedEnable;
        private bool _isPopupOpen;

        public string NewName
        {
            get => _newName;
            set => SetProperty(ref _newName, value);
        }
        public string NewNumber
        {
            get => _newNumber;
            set => SetProperty(ref _newNumber, value);
        }
        public bool IsUnblockAllEnable
        {
            get => _isUnblockAllEnable;
            set => SetProperty(ref _isUnblockAllEnable, value);
        }
        public bool IsUnblockUserAddedEnable
        {
            get => _isUnblockUserAddedEnable;
            set => SetProperty(ref _isUnblockUserAddedEnable, value);
        }
        public bool IsUnblockAutoAddedEnable
        {
            get => _isUnblockAutoAddedEnable;
            set => SetProperty(ref _isUnblockAutoAddedEnable, value);
        }
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set => SetProperty(ref _isPopupOpen, value);
        }

        public bool ScamNumberServiceActive
        {
            get => _appSettings.ScamNumberServiceActive;
            set
            {
                _appSettings.ScamNumberServiceActive = value;
                InvokePropertyChanged();
            }
        }

        public ICommand BackCommand { get; }
        public ICommand BlockNumberCommand { get; }
        public ICommand ToggleScamNumberServiceCommand { get; set; }
        public ICommand UnblockAllNumbersCommand { get; }

        /// <summary>
        /// Holds numbers submitted through BlockNumber since the last reload. They are not in
        /// ViewModelSource yet, so without this list the same number could be submitted twice.
        /// </summary>
        private readonly List<string> _blockedNumbersTempList = new List<string>();
        /// <summary>
        /// Holds validation messages keyed by property name; only NewNumber is used. The dictionary
        /// is changed in place, so each change needs a property-changed notification before
        /// bindings see it.
        /// </summary>
        public Dictionary<string, string> AddBlockedNumberErrors { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The base class is told to load BarringCalls data, gets the view name string and sorts
        /// the list by Name ascending.
        /// </summary>
        public CallBarringOverViewModel(
            IAbLog log,
            IMessageHub messageHub,
            Dispatcher dispatcher,
            AppSettings appSettings,
            DataService dataService,
            Language language,
            Func<Contact, CallBarringViewModel> callFactory,
            MainViewModel mainViewModel
        )
            : base(log, messageHub, dispatcher, dataService, language, new List<DataType> { DataType.BarringCalls }, "CallBarringOverviewView", new SortDescription(nameof(CallBarringViewModel.Name), ListSortDirection.Ascending))
        {
            _appSettings = appSettings;
            _callFactory = callFactory;
            _mainViewModel = mainViewModel;
            BackCommand = new RelayCommand(Back);
            BlockNumberCommand = new RelayCommand(BlockNumber, CanBlockNumber);
            ToggleScamNumberServiceCommand = new RelayCommand(ToggleScamNumberService);
            UnblockAllNumbersCommand = new RelayCommand(UnblockAllNumbers);
        }

        protected override void SubscribeToMessages()
        {
            // Any settings change can include the scam flag, so the bound toggle is re-read.
            _messageHub.Subscribe<AppSettingsChanged>(x => InvokePropertyChanged(nameof(ScamNumberServiceActive)));
            base.SubscribeToMessages();
        }

        /// <summary>
        /// Creates one filter per CallBarringType value, so a new enum member gets its own filter
        /// without changes here. Each filter is created with true and reports changes through
        /// PresetFilterTypeChanged.
        /// </summary>
        protected override List<BasePresetFilterTypeViewModel<CallBarringType>> PrepareFilterViewModels()
        {
            var presetFilterTypeViewModels = new List<BasePresetFilterTypeViewModel<CallBarringType>>();

            var types = Enum.GetValues(typeof(CallBarringType));
            foreach (CallBarringType item in types)
            {
                presetFilterTypeViewModels.Add(new CallBarringTypePresetFilterTypeViewModel(
                    item,
                    true,
                    PresetFilterTypeChanged));
            }

            return presetFilterTypeViewModels;
        }

        /// <summary>
        /// An entry is shown when at least one active filter covers its type. Before the filters
        /// exist, the null check shows every entry. With all filters inactive, nothing is shown.
        /// </summary>
        protected override void ViewModels_Filter(object sender, FilterEventArgs e)
        {
            var call = e.Item as CallBarringViewModel;

            e.Accepted = _presetFilterTypeViewModels?.Any(pft => pft.ShowType(call.Type) && pft.IsActive) ?? true;
        }

        /// <summary>
        /// Counts are taken over ViewModelSource, which is unfiltered. Each filter therefore shows
        /// how many entries it covers, whichever filters are switched on.
        /// </summary>
        protected override void RefreshPresetFilterTypeViewModels()
        {
            foreach (var vm in _presetFilterTypeViewModels)
            {
                vm.UpdateCount(ViewModelSource.Count(x => vm.ShowType(x.Type)));
            }

            _presetFilterTypeViewModelsCollectionSource.View.Refresh();
        }

        /// <summary>
        /// Builds the new entries on a thread-pool thread, then applies them through the dispatcher
        /// because the bound collection must change on the UI thread. Phonebooks with a null
        /// contact list are skipped.
        /// </summary>
        protected override void RefreshViewModels()
        {
            Task.Run(() =>
            {
                var callList = new List<CallBarringViewModel>();

                foreach (var phonebook in _dataService.BarringPhoneBooks)
                {
                    if (phonebook.Contacts != null)
                    {
                        foreach (var contact in phonebook.Contacts)
                        {
                            callList.Add(_callFactory.Invoke(contact));
                        }
                    }
                }

                return callList;
            }).ContinueWith(task =>
            {
                _dispatcher.Invoke(() =>
                {
                    // The later steps follow this refill because counts, filters and unblock flags
                    // all read the new collection. Clearing the temp list here limits it to
                    // numbers submitted after this reload. IsReading is reset last.
                    ViewModelSource.Clear();
                    foreach (var item in task.Result)
                    {
                        ViewModelSource.Add(item);
                    }

                    ViewModels.Refresh();

                    RefreshPresetFilterTypeViewModels();
                    PresetFilterTypeChanged();
                    CheckUnblockEnable();
                    _blockedNumbersTempList.Clear();
                    IsReading = false;
                });
            });
        }

        /// <summary>
        /// A null parameter takes every entry not yet unblocked; otherwise the parameter must be a
        /// CallBarringType and only that type is taken. Example: Manual entries with IDs 3 and 7
        /// and the parameter Manual are both marked unblocked, and one message with "3" and "7" is
        /// published. Entries are marked locally first, so the button flags update at once.
        /// </summary>
        private void UnblockAllNumbers(object obj)
        {
            IsPopupOpen = false;

            var source = ViewModels.SourceCollection;
            var unblockCalls = new List<CallBarringViewModel>();

            if (obj != null)
            {
                var type = (CallBarringType)obj;
                unblockCalls = source.Cast<CallBarringViewModel>().Where(n => n.Type == type && !n.IsUnblocked).ToList();
            }
            else
            {
                unblockCalls = source.Cast<CallBarringViewModel>().Where(n => !n.IsUnblocked).ToList();
            }

            var ids = new List<string>();
            foreach (var item in unblockCalls)
            {
                item.IsUnblocked = true;
                ids.Add(item.ID.ToString());
            }
            CheckUnblockEnable();
            _messageHub.Publish(new UnblockNumbers(ids));
        }

        /// <summary>
        /// IsUnblockAllEnable is true only for a non-empty list with no unblocked entry, so any
        /// unblock turns it off, including an unblock by type. The per-type flags only check that
        /// an entry of that type exists, whether or not it is unblocked.
        /// </summary>
        private void CheckUnblockEnable()
        {
            var items = ViewModels.SourceCollection.Cast<CallBarringViewModel>().ToList();

            IsUnblockAllEnable = items.Any() && !items.Any(c => c.IsUnblocked);
            IsUnblockUserAddedEnable = items.Any(c => c.Type == CallBarringType.Manual);
            IsUnblockAutoAddedEnable = items.Any(c => c.Type == CallBarringType.Automatic);
        }

        /// <summary>
        /// Clears the add form so stale input and errors are gone, then hands the command parameter
        /// to the main view model's navigation.
        /// </summary>
        private void Back(object obj)
        {
            ResetBlockForm();
            _mainViewModel.SelectViewCommand.Execute(obj);
        }

        private bool CanBlockNumber(object obj)
        {
            return
                !string.IsNullOrWhiteSpace(NewNumber) &&
                !string.IsNullOrWhiteSpace(NewName);
        }

        /// <summary>
        /// The checks stop at the first failure, so at most one error is shown. The order is: the
        /// trial limitation screen when App.IsCobi is set, then duplicates, then format. The
        /// duplicate test compares strings exactly, so "030 1234" and "0301234" count as different
        /// numbers.
        /// </summary>
        private void BlockNumber(object obj)
        {
            if (App.IsCobi)
            {
                _messageHub.Publish(new ShowFunctionLimitationTrialScreen());
                return;
            }

            AddBlockedNumberErrors.Clear();

            if (ViewModelSource.Any(x => x.Number.Equals(NewNumber)) || _blockedNumbersTempList.Contains(NewNumber))
            {
                AddBlockedNumberErrors.Add(nameof(NewNumber), _language.GetTranslation("RouterGuard.BlockedNumbers.Error.AlreadyExists"));
                InvokePropertyChanged(nameof(AddBlockedNumberErrors));
                return;
            }

            if (!_telephoneRegex.Match(NewNumber).Success)
            {
                AddBlockedNumberErrors.Add(nameof(NewNumber), _language.GetTranslation("RouterGuard.BlockedNumbers.Error.InvalidTelephoneNumber"));
                InvokePropertyChanged(nameof(AddBlockedNumberErrors));
                return;
            }

            _log?.Info("<CMD> Blocking number manually");
            _blockedNumbersTempList.Add(NewNumber);
            _messageHub.Publish(new BlockNumbers(NewName, NewNumber));
            ResetBlockForm();
        }

        /// <summary>
        /// The setter writes to the shared AppSettings. The published message also reaches this
        /// class's own subscription, which raises the change for ScamNumberServiceActive again.
        /// </summary>
        private void ToggleScamNumberService(object obj)
        {
            ScamNumberServiceActive = !ScamNumberServiceActive;
            _messageHub.Publish(new AppSettingsChanged());
        }

        /// <summary>
        /// Setting both fields to null also makes CanBlockNumber return false until new input is
        /// entered.
        /// </summary>
        private void ResetBlockForm()
        {
            AddBlockedNumberErrors.Clear();
            InvokePropertyChanged(nameof(AddBlockedNumberErrors));

            NewName = null;
            NewNumber = null;
        }
    }
}
