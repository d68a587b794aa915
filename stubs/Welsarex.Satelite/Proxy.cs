// Stands in for the phone backend (SIP stack, CTI link, PBX): a CTI desk-phone line and a SIP
// softphone line that keep their calls and raise the events a real backend would. No remote party
// answers here: a host rings the chosen line through RingIncoming and tells the voicemail box's
// messages through MessagesWaiting. The voicemail box is the number in the program's appSettings key
// "VoicemailNumber".
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows.Controls;
using Interfaces;
using IsPhone.Phone;
using State = Interfaces.CallSession.CallState;

namespace Welsarex.Satelite
{
    public static class Proxy
    {
        private static readonly List<Line> _lines = new List<Line>();
        private static readonly DeviceDetectionService _devices = new DeviceDetectionService();
        private static readonly FeatureCallsService _features = new FeatureCallsService();
        private static readonly TeamServices _team = new TeamServices();
        private static Line _output;
        private static ProxyConfiguration _config;
        private static string _voicemailNumber;
        private static AVAILABILITY _presence;
        private static int _microphoneVolume = 50;
        private static int _speakerVolume = 50;
        private static string _lyncAudioDevice = "";
        private static string _lyncVideoDevice = "";

        #region Events
        // Raised by PBX features (menu links, feature indicators, team) this stand-in has not.
#pragma warning disable CS0067
        public static event Action<string, string, ISatelite> OnReceivedMenuInfos;
        public static event Action<ISatelite, StateIndicator> OnStateIndicatorChanged;
        public static event Action OnApplicationExit;
        public static event EventHandler<RemotePartUpdateArgs> OnRemotePartUpdate;
        public static event EventHandler<TeammateCalledArgs> OnTeammateCall;
        public static event EventHandler<CallNewFromHistoryArgs> OnCallNewFromHistory;
#pragma warning restore CS0067

        public static event Action<ISatelite> OnOutputChanged;
        public static event Action<ISatelite, CONN_STATE> OnConnStateChanged;
        public static event ProfileChangedHandler OnProfileChanged;
        public static event Action<ISatelite, bool> OnVideoShow;
        public static event EventHandler<CallStateArgs> OnCallStateChanged;
        public static event CallIncommingHandler OnCallIncomming;
        public static event Action<ISatelite, object> OnCallLogsReceived;
        public static event Action<ISatelite, AVAILABILITY> OnPresenceStateChanged;
        public static event EventHandler<NameFoundArgs> OnNameFound;
        public static event Action<ISatelite, string, CONF_STATE> OnCallConference;
        public static event Action<ISatelite, string, CONF_STATE> OnCallGroup;
        public static event Action<ISatelite, string, bool> OnCallMuteChange;
        public static event EventHandler<VoicemailEventArgs> OnVoiceMailReceived;
        #endregion

        #region Lines
        public static bool IsEnabledVideo { get; set; }
        public static bool IsSupportsRemoteOffice => false;
        public static bool IsSupportsCallForwardAllways => false;
        public static bool IsSupportsSimultanRing => false;
        public static bool IsSupportsDND => false;
        public static bool IsSupportsCallVideo => _output?.IsSupportsCallVideo ?? false;
        public static bool IsSupportsAudioSettings => _output?.IsCTI == false;

        public static void Load(bool isProvisioningActive, bool loadCti, bool loadSip, ProxyConfiguration config)
        {
            _config = config;
            _voicemailNumber = ConfigurationManager.AppSettings["VoicemailNumber"];
            if (loadCti)
                _lines.Add(new Line("Welsarex.Satelite.CTI", true));
            if (loadSip)
                _lines.Add(new Line("Welsarex.Satelite.SIP", false));
        }

        /// <summary>
        /// The first line loaded is the output until OutputSet chooses another.
        /// </summary>
        public static void Start() => Register(_output = _output ?? _lines[0], true);

        public static void Login() => Register(_output, true);

        public static void StopOnDisconnect()
        {
            foreach (Line line in _lines.Where(l => l.IsLoggedIn))
                Register(line, false);
        }

        public static void RestartOnReconnect() => Register(_output, true);

        public static void OutputSet(string sateliteId)
        {
            Line line = _lines.Find(l => l.ID == sateliteId);
            if (line != null)
                Register(_output = line, true);
        }

        public static ISatelite GetOutput() => _output;

        public static IEnumerable<ISatelite> GetSatelites() => _lines;

        public static void Dispose()
        {
            BeginCallReleaseAll();
            StopOnDisconnect();
            _lines.Clear();
            _output = null;
        }

        public static ITeamServices GetTeamServices() => _team;

        public static IFeatureCallsService GetFeatureCallsServices() => _features;

        public static IDeviceDetectionService GetDeviceDetectionService() => _devices;

        // The stand-in's lines publish no menu links.
        public static void BeginGetMenuItems()
        {
        }

        private static void Register(Line line, bool loggedIn)
        {
            line.IsLoggedIn = loggedIn;
            OnConnStateChanged?.Invoke(line, loggedIn ? CONN_STATE.REGISTERED : CONN_STATE.UNREGISTERED);
            OnOutputChanged?.Invoke(line);
        }
        #endregion

        #region Presence and devices
        /// <summary>
        /// No lambda here makes a MenuItem: it would put a WPF type in Proxy's lambda cache.
        /// </summary>
        public static List<MenuItem> PresenceListGet()
        {
            List<MenuItem> items = new List<MenuItem>();
            foreach (string name in Enum.GetNames(typeof(AVAILABILITY)).Where(n => n != nameof(AVAILABILITY.UNKNOWN)))
                items.Add(new MenuItem { Name = name, Header = name, IsCheckable = true, IsChecked = name == _presence.ToString() });
            return items;
        }

        public static void PresenceSet(string presenceKey)
        {
            _presence = (AVAILABILITY)Enum.Parse(typeof(AVAILABILITY), presenceKey);
            OnProfileChanged?.Invoke(_output, null, _presence, true);
        }

        /// <summary>
        /// The availability the user sets in Lync becomes the chosen presence of the presence list.
        /// </summary>
        public static void NewLyncAvailability(int availability)
        {
            _presence = (AVAILABILITY)availability;
        }

        public static string LyncActiveRecordingDevice() => _lyncAudioDevice;
        public static string LyncActiveSpeakerDevice() => _lyncAudioDevice;
        public static string LyncActiveRingerDevice() => _lyncAudioDevice;
        public static string LyncActiveVideoDevice() => _lyncVideoDevice;

        public static void LyncAudioDeviceChanged(string deviceName)
        {
            _lyncAudioDevice = deviceName;
            _devices.Playback.Add(deviceName);
            _devices.Recording.Add(deviceName);
        }

        public static void LyncVideoDeviceChanged(string deviceName)
        {
            _lyncVideoDevice = deviceName;
            _devices.Video.Add(deviceName);
        }

        public static int GetMicrophoneVolume() => _microphoneVolume;
        public static int GetSpeakerVolume() => _speakerVolume;
        public static void SetMicrophoneVolume(int volume) => _microphoneVolume = volume;
        public static void SetSpeakerVolume(int volume) => _speakerVolume = volume;
        #endregion

        #region Calls
        /// <summary>
        /// Host entry: a call from remotePart rings the chosen line. Returns its call id.
        /// </summary>
        public static string RingIncoming(string remotePart, string remoteName)
        {
            Call call = Add(_output, Guid.NewGuid().ToString(), remotePart, remoteName, DIRECTION.INCOMING);
            OnCallIncomming?.Invoke(_output, call.Id, remotePart, remoteName, State.IDLE, DIRECTION.INCOMING, false);
            Set(_output, call, State.IDLE);
            return call.Id;
        }

        /// <summary>
        /// Host entry: the voicemail box tells how many messages it holds (null: not known).
        /// </summary>
        public static void MessagesWaiting(int? messageCount, int? newMessageCount)
        {
            OnVoiceMailReceived?.Invoke(_output, new VoicemailEventArgs { MessageCount = messageCount, NewMessageCount = newMessageCount });
        }

        public static void CallNew(string callId, string number)
        {
            Set(_output, Add(_output, callId, number, GetRemoteNameFromSipBook(number), DIRECTION.OUTGOING), State.DIALING);
        }

        public static void BeginCallAccept(ISatelite satelite, bool withVideo, string callId) => On(satelite, callId, (line, call) =>
        {
            call.Video = withVideo && line.IsSupportsCallVideo;
            Talk(line, call);
        });

        public static void BeginCallForward(ISatelite satelite, string callId, string number) => On(satelite, callId, Release);

        public static void BeginCallConference(ISatelite satelite, string callId) => On(satelite, callId, (line, call) =>
        {
            line.Conference = callId;
            OnCallConference?.Invoke(line, callId, CONF_STATE.CONF);
            foreach (Call member in line.Calls.ToList())
                Talk(line, member);
        });

        public static void BeginCallMute(ISatelite satelite, string callId, bool mute) => On(satelite, callId, (line, call) =>
        {
            call.Muted = mute;
            OnCallMuteChange?.Invoke(line, callId, mute);
        });

        public static void BeginCallHold(ISatelite satelite, string callId) => On(satelite, callId, Hold);

        public static void BeginCallTalk(ISatelite satelite, string callId) => On(satelite, callId, Talk);

        public static void BeginCallRelease(ISatelite satelite, string callId) => On(satelite, callId, Release);

        /// <summary>
        /// Connects the two remote parties with each other; both calls end here.
        /// </summary>
        public static void BeginCallTransfer(ISatelite satelite, string callId, string otherCallId)
        {
            On(satelite, callId, Release);
            InAllSatelites(otherCallId, Release);
        }

        public static void SendDtmf(ISatelite satelite, string callId, string digit) => On(satelite, callId, (line, call) => call.Dtmf += digit);

        public static void BeginCallVideoReinvite(bool withVideo)
        {
            foreach (Call call in _output.Calls.Where(c => c.State == State.CONNECTED))
                call.Video = withVideo && _output.IsSupportsCallVideo;
            OnVideoShow?.Invoke(_output, withVideo && _output.IsSupportsCallVideo);
        }

        public static Interfaces.VideoConnection VideoConnection()
        {
            Call call = _output?.Calls.Find(c => c.State == State.CONNECTED);
            if (call == null)
                return Interfaces.VideoConnection.VIDEO_CONNECTION_UNDEFINED;
            return call.Video ? Interfaces.VideoConnection.VIDEO_CONNECTION_ESTABLISHED : Interfaces.VideoConnection.VIDEO_CONNECTION_DISABLED;
        }

        public static void BeginCallReleaseAll()
        {
            foreach (Line line in _lines)
                foreach (Call call in line.Calls.ToList())
                    Release(line, call);
        }

        public static void BeginCallReleaseInAllSatelites(string callId) => InAllSatelites(callId, Release);

        public static void BeginCallHoldInAllSatelites(string callId) => InAllSatelites(callId, Hold);

        public static void BeginCallTalkInAllSatelites(string callId) => InAllSatelites(callId, Talk);

        public static void BeginCallForwardInAllSatelites(string callId, string destNumber) => InAllSatelites(callId, Release);

        public static bool VoicemailCallIsSupported() => !string.IsNullOrEmpty(_voicemailNumber);

        public static bool BeginCallVoiceMessaging()
        {
            if (!VoicemailCallIsSupported())
                return false;
            CallNew(Guid.NewGuid().ToString(), _voicemailNumber);
            return true;
        }

        public static void BeginConferenceHold() => Conference(State.LOCALHELD, CONF_STATE.CONFHELD);

        public static void BeginConferenceTalk() => Conference(State.CONNECTED, CONF_STATE.CONF);

        public static void BeginConferenceHangup() => Conference(State.RELEASED, CONF_STATE.ALONE);

        // The stand-in's team is empty: no teammate call rings, so there is none to answer or ignore.
        public static void TeammateCallAnswer(string callId, string teammateNumber)
        {
        }

        public static void TeammateCallIgnore(string callId)
        {
        }

        /// <summary>
        /// The enterprise directory is the one the program hands over (ProxyConfiguration.SkypeServices).
        /// </summary>
        public static void QueryEnterpriseDirectory(string number, string callId)
        {
            _config.SkypeServices.SearchContact(number, contact =>
                OnNameFound?.Invoke(_output, new NameFoundArgs { CallId = callId, Name = contact.Name, Number = number }));
        }

        /// <summary>
        /// The SIP book holds the names the lines have learnt from their calls; null when unknown.
        /// </summary>
        public static string GetRemoteNameFromSipBook(string number) =>
            _lines.SelectMany(l => l.Log).LastOrDefault(c => c.Remote == number && !string.IsNullOrEmpty(c.RemoteName))?.RemoteName;

        /// <summary>
        /// Answers through OnCallLogsReceived with the calls of the CTI or SIP line, newest first,
        /// each category paged by startIndex and count (0: all). Dates and logType are not applied.
        /// </summary>
        public static void GetCallLog(int startIndex, int count, string startDate, string endDate, string logType, bool isEnhanced, bool isCti)
        {
            Line line = _lines.Find(l => l.IsCTI == isCti) ?? _output;
            Func<Func<Call, bool>, CallLogsEntry[]> entries = kind => line.Log.Where(kind).Reverse()
                .Skip(startIndex).Take(count > 0 ? count : int.MaxValue)
                .Select(c =>
                {
                    CallLogsEntry entry = isEnhanced ? new EnhancedCallLogsEntry() : new CallLogsEntry();
                    entry.Name = c.RemoteName;
                    entry.PhoneNumber = c.Remote;
                    entry.Time = c.Start;
                    return entry;
                }).ToArray();
            CallLogsEntry[] placed = entries(c => c.Direction == DIRECTION.OUTGOING);
            CallLogsEntry[] received = entries(c => c.Direction == DIRECTION.INCOMING && c.Answered);
            CallLogsEntry[] missed = entries(c => c.Direction == DIRECTION.INCOMING && !c.Answered && c.State == State.RELEASED);
            if (isEnhanced)
            {
                OnCallLogsReceived?.Invoke(line, new EnhancedCallLogs
                {
                    placed = new EnhancedCallLogsCategory { Items = placed },
                    received = new EnhancedCallLogsCategory { Items = received },
                    missed = new EnhancedCallLogsCategory { Items = missed }
                });
            }
            else
            {
                OnCallLogsReceived?.Invoke(line, new CallLogs
                {
                    placed = new CallLogsCategory { callLogsEntry = placed },
                    received = new CallLogsCategory { callLogsEntry = received },
                    missed = new CallLogsCategory { callLogsEntry = missed }
                });
            }
        }

        private static Call Add(Line line, string callId, string remote, string remoteName, DIRECTION direction)
        {
            Call call = new Call { Id = callId, Remote = remote, RemoteName = remoteName, Direction = direction };
            line.Calls.Add(call);
            line.Log.Add(call);
            return call;
        }

        private static void On(ISatelite satelite, string callId, Action<Line, Call> request)
        {
            Line line = satelite as Line;
            Call call = line?.Calls.Find(c => c.Id == callId);
            if (call != null)
                request(line, call);
        }

        private static void InAllSatelites(string callId, Action<Line, Call> request)
        {
            foreach (Line line in _lines)
                On(line, callId, request);
        }

        private static void Hold(Line line, Call call) => Set(line, call, State.LOCALHELD);

        private static void Talk(Line line, Call call) => Set(line, call, State.CONNECTED);

        private static void Release(Line line, Call call) => Set(line, call, State.RELEASED);

        /// <summary>
        /// Puts the chosen line's conference (all its calls) in the state, then tells its new conference state.
        /// </summary>
        private static void Conference(State state, CONF_STATE confState)
        {
            Line line = _output;
            string conference = line.Conference;
            if (conference == null)
                return;
            foreach (Call call in line.Calls.ToList())
                Set(line, call, state);
            OnCallGroup?.Invoke(line, conference, confState);
        }

        /// <summary>
        /// Changes the call's state and tells it; then the line's presence (busy while it has a call),
        /// its conference (ended below two calls) and the pickup group follow.
        /// </summary>
        private static void Set(Line line, Call call, State state)
        {
            call.State = state;
            call.Answered |= state == State.CONNECTED;
            if (state == State.RELEASED)
                line.Calls.Remove(call);
            OnCallStateChanged?.Invoke(line, new CallStateArgs
            {
                CallId = call.Id,
                State = state,
                Direction = call.Direction,
                CallFailureReason = Call_FailureReason.NORMAL,
                RemoteNumber = call.Remote,
                RemoteName = call.RemoteName
            });

            AVAILABILITY presence = line.Calls.Count > 0 ? AVAILABILITY.Busy : AVAILABILITY.Offline;
            if (presence != line.Presence)
            {
                line.Presence = presence;
                OnPresenceStateChanged?.Invoke(line, presence);
            }

            if (line.Conference != null && line.Calls.Count < 2)
            {
                OnCallConference?.Invoke(line, line.Conference, CONF_STATE.ALONE);
                line.Conference = null;
            }

            _features.Ringing(line, line.Calls.Find(c => c.Direction == DIRECTION.INCOMING && c.State == State.IDLE));
        }
        #endregion
    }
}
