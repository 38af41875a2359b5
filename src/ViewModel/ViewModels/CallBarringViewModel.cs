/*
 * Wraps one barring phonebook contact as a list entry, reading name, number and ID straight from
 * the contact. Its type is fixed once in the constructor from the name, and the translated label
 * is re-raised when the language changes. Unblocking marks the entry and publishes an
 * UnblockNumbers message with its ID.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbLanguage;
using AbLog.Commons;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using PS.FritzBox.API.FritzBox;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using System.Collections.Generic;
using System.Windows.Input;

namespace RouterGuard.ViewModel.ViewModels
{
    public class CallBarringViewModel : BaseViewModel
    {
        private static readonly string _translationPrefix = "RouterGuard.PresetFilterType.";

        private readonly IAbLog _log;
        private readonly IMessageHub _messageHub;
        private readonly Language _language;
        private readonly Contact _contact;
        private CallBarringType _type;
        private bool _isUnblocked;

        public bool IsUnblocked
        {
            get => _isUnblocked;
            set => SetProperty(ref _isUnblocked, value);
        }

        public CallBarringType Type
        {
            get => _type;
        }
        public string TypeString
        {
            // The key joins the prefix and the enum name; Manual, for example, gives
            // "RouterGuard.PresetFilterType.Manual".
            get => _language.GetTranslation($"{_translationPrefix}{_type}");
        }
        public string Name
        {
            get => _contact.Person.RealName;
        }
        public string Number
        {
            get => _contact.Telephony.Number.Value;
        }
        public int ID
        {
            get => _contact.ID;
        }

        public ICommand UnblockNumberCommand { get; }

        public CallBarringViewModel(
            IAbLog log,
            IMessageHub messageHub,
            Language language,
            Contact contact)
        {
            _log = log;
            _messageHub = messageHub;
            _language = language;
            _contact = contact;
            // Must run after _contact is assigned, because the type is read from the contact's
            // name.
            Initialize();

            _language.LanguageChanged += LanguageChanged;
            UnblockNumberCommand = new RelayCommand(UnblockNumber, CanUnblockNumber);
        }

        private void LanguageChanged(AbLanguage.Model.LanguageMeta newLanguage)
        {
            InvokePropertyChanged(nameof(TypeString));
        }

        private void Initialize()
        {
            // The type comes only from the name: the scam number prefix marks an entry as added
            // automatically from the scam list, and anything else counts as added by hand.
            _type = Name.StartsWith(Constants.ScamNumberPrefix) ? CallBarringType.Automatic : CallBarringType.Manual;
        }

        /// <summary>
        /// No code here sets IsUnblocked back to false, so the command stays disabled for this
        /// entry object once it is unblocked.
        /// </summary>
        private bool CanUnblockNumber(object obj)
        {
            return !IsUnblocked;
        }

        private void UnblockNumber(object obj)
        {
            // The guard repeats CanUnblockNumber, so a direct Execute call cannot publish the same
            // ID twice.
            if (!IsUnblocked)
            {
                IsUnblocked = true;
                _log?.Info("<CMD> Unblocking number");
                _messageHub.Publish(new UnblockNumbers(new List<string> { _contact.ID.ToString() }));
            }
        }
    }
}
