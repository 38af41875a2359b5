/*
 * Wraps one router call-list entry for display, converting its raw type, date text and recording
 * path once in the constructor. The block command picks the remote number by call direction and
 * publishes a BlockNumbers message. Download and play build a link from the active router
 * service's host and session ID. Each play creates a new MediaPlayer, and PlayerActive blocks a
 * second play until the current one ends or fails.
 */
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbLanguage;
using AbLog.Commons;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;
using System;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media;
using Call = PS.FritzBox.API.FritzBox.Call;

namespace RouterGuard.ViewModel.ViewModels
{
    public class CallViewModel : BaseViewModel
    {
        private static readonly string _translationPrefix = "RouterGuard.PresetFilterType.";

        private readonly IAbLog _log;
        private readonly IMessageHub _messageHub;
        private readonly Language _language;
        private readonly ActiveFritzBoxService _activeFritzBoxService;
        private readonly Call _call;
        private bool _isBlocked;
        private MediaPlayer _player;
        private bool _playerActive;
        private CallType _callType;
        private DateTime _callTime;
        private string _downloadPath;
        private string _fromTo;

        public CallType CallType { get => _callType; }
        public string CallTypeString { get => _language.GetTranslation($"{_translationPrefix}{_callType}"); }
        public string FromTo { get => _fromTo; }
        public string CallerName { get => _call.Name; }
        public string CallerNumber { get => _call.CallerNumber; }
        public string Caller { get => _call.Caller; }
        public string Called { get => _call.Called; }
        public string CalledNumber { get => _call.CalledNumber; }
        public string CallTarget { get => _call.Called; }
        public string Device { get => _call.Device; }
        public string Duration { get => _call.Duration; }
        public DateTime CallTime { get => _callTime; }
        public int Port { get => _call.Port; }
        public string DownloadPath { get => _downloadPath; }

        public bool IsBlocked
        {
            get => _isBlocked;
            set => SetProperty(ref _isBlocked, value);
        }
        public bool PlayerActive
        {
            get => _playerActive;
            set => SetProperty(ref _playerActive, value);
        }

        public ICommand BlockNumberCommand { get; }
        public ICommand DownloadCommand { get; }
        public ICommand PlayCommand { get; }

        public CallViewModel(
            IAbLog log,
            IMessageHub messageHub,
            Language language,
            ActiveFritzBoxService activeFritzBoxService,
            Call call)
        {
            _log = log;
            _messageHub = messageHub;
            _language = language;
            _activeFritzBoxService = activeFritzBoxService;
            _call = call;
            Initialize();

            _language.LanguageChanged += LanguageChanged;
            BlockNumberCommand = new RelayCommand(BlockNumber, CanBlockNumber);
            DownloadCommand = new RelayCommand(Download, CanDownload);
            PlayCommand = new RelayCommand(Play, CanPlay);
        }

        /// <summary>
        /// Expects day.month.two-digit-year with 24-hour time, so "05.03.24 14:07" becomes 5 March
        /// 2024, 14:07. Null, empty or non-matching text gives DateTime.MinValue, and only the
        /// non-matching case is logged.
        /// </summary>
        public static DateTime ConvertDate(IAbLog log, string date)
        {
            if (string.IsNullOrEmpty(date))
            {
                return DateTime.MinValue;
            }

            // The invariant culture keeps the time separator and the calendar of this fixed pattern.
            if (DateTime.TryParseExact(date, "dd.MM.yy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
            {
                return result;
            }
            log?.Debug($"Error while converting call date ('{date}')");
            return DateTime.MinValue;
        }

        private void LanguageChanged(AbLanguage.Model.LanguageMeta newLanguage)
        {
            InvokePropertyChanged(nameof(CallTypeString));
        }

        private void Initialize()
        {
            // The raw number is cast straight to CallType. A value with no matching member gives a
            // null FromTo and makes BlockNumber throw.
            _callType = (CallType)_call.Type;
            _callTime = ConvertDate(_log, _call.Date);
            _fromTo = FillFromTo();
            if (!string.IsNullOrEmpty(_call.Path))
            {
                // This path is kept for binding; the download and play commands build their own
                // link in CreateLink.
                _downloadPath = $"{_activeFritzBoxService.Location.Scheme}://{_activeFritzBoxService.Location.Host}:{_activeFritzBoxService.Location.Port}{_call.Path}";
            }
        }

        /// <summary>
        /// A stored name wins. Otherwise incoming kinds show the caller and outgoing kinds the
        /// called party, so a missed call without a name shows Caller.
        /// </summary>
        private string FillFromTo()
        {
            if (!string.IsNullOrEmpty(_call.Name))
            {
                return _call.Name;
            }

            switch (CallType)
            {
                case CallType.Missed: return _call.Caller;
                case CallType.Incoming: return _call.Caller;
                case CallType.ActiveIncoming: return _call.Caller;
                case CallType.RejectedIncoming: return _call.Caller;
                case CallType.Outgoing: return _call.Called;
                case CallType.ActiveOutgoing: return _call.Called;
                default: return null;
            }
        }

        private bool CanBlockNumber(object obj)
        {
            return
                !IsBlocked;
        }

        private void BlockNumber(object obj)
        {
            if (App.IsCobi)
            {
                _messageHub.Publish(new ShowFunctionLimitationTrialScreen());
                return;
            }

            string number;

            // Prefers the plain number and falls back to the display text only when the number is
            // null; an empty string is kept.
            switch (CallType)
            {
                case CallType.Incoming:
                case CallType.Missed:
                case CallType.ActiveIncoming:
                case CallType.RejectedIncoming:
                    number = CallerNumber ?? Caller;
                    break;

                case CallType.Outgoing:
                case CallType.ActiveOutgoing:
                    number = CalledNumber ?? Called;
                    break;

                default:
                    throw new NotImplementedException($"Unsupported call type provided '{CallType}'");
            }

            _log?.Info("<CMD> Blocking number");
            // Set before publishing so CanBlockNumber turns false. The name sent is FromTo, which
            // may be null.
            IsBlocked = true;
            _messageHub.Publish(new BlockNumbers(FromTo, number));
        }

        private bool CanDownload(object obj)
        {
            // Downloading is offered only for port 5 entries that have a recording path.
            return _call.Port == 5 && !string.IsNullOrEmpty(_call.Path);
        }

        private void Download(object obj)
        {
            InternetHelper.OpenUrl(CreateLink());
        }

        /// <summary>
        /// Ports 40 to 49 inclusive qualify, and only while nothing is playing on this entry.
        /// </summary>
        private bool CanPlay(object obj)
        {
            return _call.Port >= 40 && _call.Port <= 49 && !PlayerActive;
        }

        private void Play(object obj)
        {
            // The flag and PlayCommand notification come first so the play button disables at
            // once. Open loads asynchronously, and playback starts in MediaOpened. MediaFailed
            // shares the MediaEnded handler, so a failure also re-enables the command.
            PlayerActive = true;
            InvokePropertyChanged(nameof(PlayCommand));
            _player = new MediaPlayer();
            _player.MediaOpened += MediaOpened;
            _player.MediaEnded += MediaEnded;
            _player.MediaFailed += MediaEnded;
            _player.Open(new Uri(CreateLink()));
        }

        /// <summary>
        /// Also handles a recording that fails to open or play. The player is closed, since each
        /// play creates a new one.
        /// </summary>
        private void MediaEnded(object sender, EventArgs e)
        {
            _player.Close();
            PlayerActive = false;
            InvokePropertyChanged(nameof(PlayCommand));
        }

        /// <summary>
        /// Errors from starting playback are logged rather than thrown out of the event handler.
        /// </summary>
        private void MediaOpened(object sender, EventArgs e)
        {
            try
            {
                _player.Play();
            }
            catch (Exception ex)
            {
                _log?.Error($"Error while playing TAM file", ex);
            }
        }

        /// <summary>
        /// Strips the download prefix and escapes each slash, so "/download.lua?path=/a/b" becomes
        /// "%2Fa%2Fb". The result is appended to a plain http link on the router host. The session
        /// ID is read at call time, so each click uses the current one.
        /// </summary>
        private string CreateLink()
        {
            var path = _call.Path.Replace("/download.lua?path=", "").Replace("/", "%2F");

            return "http://" + _activeFritzBoxService.Location.Host +
                "/lua/photo.lua?sid=" + _activeFritzBoxService.SessionId +
                "&myabfile=" + path;
        }
    }
}
