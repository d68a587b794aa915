// Stands in for the phone backend (SIP stack, CTI link, PBX): a CTI desk-phone line and a SIP
// softphone line that keep their calls and raise the events a real backend would, behind a small PBX.
// The program's appSettings give the numbers: "CtiNumber" and "SipNumber" (the lines), "TeamNumbers"
// (the team, see TeamServices) and "VoicemailNumber" (the voicemail box), and "MenuLinks" the PBX's
// links (see BeginGetMenuItems). A call to a line's number rings that line, one to a teammate rings
// at the teammate and in the pickup group, the voicemail box and any other number answer after
// ringing. An incoming call released unanswered leaves a message in the box; a call connected to the
// box hears them all.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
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
        /// <summary>
        /// Calls ringing at teammates, longest-ringing first.
        /// </summary>
        private static readonly List<Call> _teamCalls = new List<Call>();
        private static Line _output;
        private static ProxyConfiguration _config;
        private static string _voicemailNumber;
        private static int _messages;
        private static AVAILABILITY _presence;
        // The program's volume sliders run from 0 to 10.
        private static int _microphoneVolume = 5;
        private static int _speakerVolume = 5;
        private static string _lyncAudioDevice = "";
        private static string _lyncVideoDevice = "";

        #region Events
        // Raised by PBX features (feature indicators, exit, history) this stand-in has not.
#pragma warning disable CS0067
        public static event Action<ISatelite, StateIndicator> OnStateIndicatorChanged;
        public static event Action OnApplicationExit;
        public static event EventHandler<CallNewFromHistoryArgs> OnCallNewFromHistory;
#pragma warning restore CS0067

        public static event Action<string, string, ISatelite> OnReceivedMenuInfos;
        public static event EventHandler<RemotePartUpdateArgs> OnRemotePartUpdate;
        public static event EventHandler<TeammateCalledArgs> OnTeammateCall;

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
            _team.Numbers = (ConfigurationManager.AppSettings["TeamNumbers"] ?? "").Split(',')
                .Select(n => n.Trim()).Where(n => n != "").ToList();
            if (loadCti)
                _lines.Add(new Line("Welsarex.Satelite.CTI", true, ConfigurationManager.AppSettings["CtiNumber"]));
            if (loadSip)
                _lines.Add(new Line("Welsarex.Satelite.SIP", false, ConfigurationManager.AppSettings["SipNumber"]));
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
            _teamCalls.Clear();
            _output = null;
        }

        public static ITeamServices GetTeamServices() => _team;

        public static IFeatureCallsService GetFeatureCallsServices() => _features;

        public static IDeviceDetectionService GetDeviceDetectionService() => _devices;

        /// <summary>
        /// Hands over the PBX's links, from the appSettings key "MenuLinks": header=uri pairs
        /// separated by ';'.
        /// </summary>
        public static void BeginGetMenuItems()
        {
            foreach (string link in (ConfigurationManager.AppSettings["MenuLinks"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = link.Split(new[] { '=' }, 2);
                if (parts.Length == 2)
                    OnReceivedMenuInfos?.Invoke(parts[1].Trim(), parts[0].Trim(), _output);
            }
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
        /// The items are made on the application's dispatcher, as callers may be on a pool thread.
        /// </summary>
        public static List<MenuItem> PresenceListGet()
        {
            List<MenuItem> items = new List<MenuItem>();
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (string name in Enum.GetNames(typeof(AVAILABILITY)).Where(n => n != nameof(AVAILABILITY.UNKNOWN)))
                    items.Add(new MenuItem { Name = name, Header = name, IsCheckable = true, IsChecked = name == _presence.ToString() });
            });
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
        private const string Host = "pbx";

        public static void CallNew(string callId, string number)
        {
            lock (_lines)
            {
                Call call = Add(_output, new Call { Id = callId, Remote = number, RemoteName = GetRemoteNameFromSipBook(number), Direction = DIRECTION.OUTGOING });
                Set(call, State.DIALING);
                Route(_output.Number, call, number);
            }
        }

        public static void BeginCallAccept(ISatelite satelite, bool withVideo, string callId) => On(satelite, callId, call =>
        {
            call.Video = withVideo && call.Line.IsSupportsCallVideo;
            Talk(call);
        });

        public static void BeginCallForward(ISatelite satelite, string callId, string number) => On(satelite, callId, call => Forward(call, number));

        public static void BeginCallConference(ISatelite satelite, string callId) => On(satelite, callId, call =>
        {
            Line line = call.Line;
            line.Conference = callId;
            OnCallConference?.Invoke(line, callId, CONF_STATE.CONF);
            foreach (Call member in line.Calls.ToList())
                Talk(member);
        });

        public static void BeginCallMute(ISatelite satelite, string callId, bool mute) => On(satelite, callId, call =>
        {
            call.Muted = mute;
            OnCallMuteChange?.Invoke(call.Line, callId, mute);
        });

        public static void BeginCallHold(ISatelite satelite, string callId) => On(satelite, callId, Hold);

        public static void BeginCallTalk(ISatelite satelite, string callId) => On(satelite, callId, Talk);

        public static void BeginCallRelease(ISatelite satelite, string callId) => On(satelite, callId, End);

        /// <summary>
        /// Connects the far ends of the two calls with each other; both calls end here.
        /// </summary>
        public static void BeginCallTransfer(ISatelite satelite, string callId, string otherCallId) => On(satelite, callId, call =>
        {
            Call other = _lines.SelectMany(l => l.Calls).FirstOrDefault(c => c.Id == otherCallId && c != call);
            if (other == null)
                return;
            string number = call.Remote;
            string otherNumber = other.Remote;
            Join(HandOver(call), number, HandOver(other), otherNumber);
        });

        public static void SendDtmf(ISatelite satelite, string callId, string digit) => On(satelite, callId, call => call.Dtmf += digit);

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
            lock (_lines)
            {
                foreach (Call call in _lines.SelectMany(l => l.Calls).ToList())
                    End(call);
            }
        }

        public static void BeginCallReleaseInAllSatelites(string callId) => InAllSatelites(callId, End);

        public static void BeginCallHoldInAllSatelites(string callId) => InAllSatelites(callId, Hold);

        public static void BeginCallTalkInAllSatelites(string callId) => InAllSatelites(callId, Talk);

        public static void BeginCallForwardInAllSatelites(string callId, string destNumber) => InAllSatelites(callId, call => Forward(call, destNumber));

        public static bool VoicemailCallIsSupported() => !string.IsNullOrEmpty(_voicemailNumber);

        public static bool BeginCallVoiceMessaging()
        {
            if (!VoicemailCallIsSupported())
                return false;
            CallNew(Guid.NewGuid().ToString(), _voicemailNumber);
            return true;
        }

        public static void BeginConferenceHold() => Conference(Hold, CONF_STATE.CONFHELD);

        public static void BeginConferenceTalk() => Conference(Talk, CONF_STATE.CONF);

        public static void BeginConferenceHangup() => Conference(End, CONF_STATE.ALONE);

        public static void TeammateCallAnswer(string callId, string teammateNumber) => TakeOver(callId);

        /// <summary>
        /// Ends the notice of the call; it rings on at the teammate and in the pickup group.
        /// </summary>
        public static void TeammateCallIgnore(string callId)
        {
            lock (_lines)
            {
                Call call = _teamCalls.Find(c => c.Id == callId);
                if (call != null)
                    Notice(call, TeammateCalledArgs.Types.CALL_ENDED);
            }
        }

        /// <summary>
        /// The call ringing at a teammate (null: the longest-ringing one) is connected with its caller
        /// on the chosen line; a caller here learns the line's number.
        /// </summary>
        internal static void TakeOver(string callId)
        {
            lock (_lines)
            {
                Call call = _teamCalls.Find(c => callId == null || c.Id == callId);
                if (call == null || _output == null)
                    return;
                Unring(call);
                call.Up = true;
                Set(Add(_output, call), State.CONNECTED);
                if (call.Peer != null)
                    Rejoin(call.Peer, _output.Number, call, true);
            }
        }

        /// <summary>
        /// The enterprise directory is the one the program hands over (ProxyConfiguration.SkypeServices);
        /// the SIP book learns the names it finds.
        /// </summary>
        public static void QueryEnterpriseDirectory(string number, string callId)
        {
            _config.SkypeServices.SearchContact(number, contact =>
            {
                lock (_lines)
                {
                    foreach (Call call in _lines.SelectMany(l => l.Log).Where(c => c.Id == callId && c.Remote == number))
                        call.RemoteName = contact.Name;
                }
                OnNameFound?.Invoke(_output, new NameFoundArgs { CallId = callId, Name = contact.Name, Number = number });
            });
        }

        /// <summary>
        /// The SIP book holds the names the lines have learnt from their calls; null when unknown.
        /// </summary>
        public static string GetRemoteNameFromSipBook(string number)
        {
            lock (_lines)
            {
                return _lines.SelectMany(l => l.Log).LastOrDefault(c => c.Remote == number && !string.IsNullOrEmpty(c.RemoteName))?.RemoteName;
            }
        }

        /// <summary>
        /// Answers through OnCallLogsReceived with the calls of the CTI or SIP line started between
        /// startDate and endDate (empty: no bound; a date alone takes in its whole day), newest first,
        /// each category paged by startIndex and count (0: all). logType is not applied. A call handed
        /// over unanswered is not missed.
        /// </summary>
        public static void GetCallLog(int startIndex, int count, string startDate, string endDate, string logType, bool isEnhanced, bool isCti)
        {
            Line line = _lines.Find(l => l.IsCTI == isCti) ?? _output;
            DateTime from = Date(startDate, DateTime.MinValue);
            DateTime to = Date(endDate, DateTime.MaxValue);
            if (to.TimeOfDay == TimeSpan.Zero)
                to = to.AddDays(1).AddTicks(-1);
            List<Call> log;
            lock (_lines)
            {
                log = line.Log.Where(c => c.Start >= from && c.Start <= to).ToList();
            }
            Func<Func<Call, bool>, CallLogsEntry[]> entries = kind => log.Where(kind).Reverse()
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
            CallLogsEntry[] missed = entries(c => c.Direction == DIRECTION.INCOMING && !c.Answered && !c.HandedOver && c.State == State.RELEASED);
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

        private static DateTime Date(string text, DateTime none) =>
            DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) ? date : none;

        private static Call Add(Line line, Call call)
        {
            call.Line = line;
            line.Calls.Add(call);
            line.Log.Add(call);
            return call;
        }

        private static void On(ISatelite satelite, string callId, Action<Call> request)
        {
            lock (_lines)
            {
                Call call = (satelite as Line)?.Calls.Find(c => c.Id == callId);
                if (call != null)
                    request(call);
            }
        }

        private static void InAllSatelites(string callId, Action<Call> request)
        {
            foreach (Line line in _lines.ToList())
                On(line, callId, request);
        }

        /// <summary>
        /// The PBX puts through a call from fromNumber (from: its call here; null: a party outside) to
        /// number: a line here rings, a teammate rings (and the pickup group with it), the voicemail box
        /// and any other number answer after ringing.
        /// </summary>
        private static void Route(string fromNumber, Call from, string number)
        {
            Line line = _lines.Find(l => l.Number != "" && l.Number == number);
            if (line == null && !_team.Numbers.Contains(number))
            {
                if (from != null)
                    Task.Delay(number == _voicemailNumber ? 1000 : 4000).ContinueWith(t => Answer(from, number));
                return;
            }
            Call call = new Call { Id = Guid.NewGuid().ToString(), Remote = fromNumber, RemoteName = GetRemoteNameFromSipBook(fromNumber), Direction = DIRECTION.INCOMING, Peer = from };
            if (from != null)
                from.Peer = call;
            if (line != null)
            {
                Add(line, call);
                OnCallIncomming?.Invoke(line, call.Id, call.Remote, call.RemoteName, State.IDLE, DIRECTION.INCOMING, false);
                Set(call, State.IDLE);
            }
            else
            {
                call.Teammate = number;
                _teamCalls.Add(call);
                Notice(call, TeammateCalledArgs.Types.CALL_STARTED);
                _features.Tell(call, true);
            }
        }

        /// <summary>
        /// The party outside answers the call, if the call still rings there.
        /// </summary>
        private static void Answer(Call call, string number)
        {
            lock (_lines)
            {
                if (call.State != State.DIALING || call.Peer != null || call.Remote != number)
                    return;
                call.Up = true;
                Update(call);
            }
        }

        /// <summary>
        /// The call leaves here; its far end's call goes on to number (a teammate's rings no one on).
        /// An empty number is no number of the PBX: the call stays as it is.
        /// </summary>
        private static void Forward(Call call, string number)
        {
            if (string.IsNullOrEmpty(number))
                return;
            string farNumber = call.Remote;
            Call far = HandOver(call);
            if (far != null && far.Line == null)
            {
                End(far);
                return;
            }
            if (far != null)
                Rejoin(far, number, null, false);
            Route(farNumber, far, number);
        }

        /// <summary>
        /// The call ends here without being missed or leaving voicemail; its far end, parted from
        /// it, is returned (null: a party outside).
        /// </summary>
        private static Call HandOver(Call call)
        {
            Call far = call.Peer;
            call.Peer = null;
            if (far != null)
                far.Peer = null;
            call.HandedOver = true;
            End(call);
            return far;
        }

        /// <summary>
        /// Connects two far ends (a call here, or null for a party outside with that number); a call
        /// on a line here talks unless the other end rings at a teammate.
        /// </summary>
        private static void Join(Call one, string oneNumber, Call other, string otherNumber)
        {
            bool up = (one == null || one.Line != null) && (other == null || other.Line != null);
            if (one != null)
                Rejoin(one, otherNumber, other, up);
            if (other != null)
                Rejoin(other, oneNumber, one, up);
        }

        /// <summary>
        /// The call here has a new far end: it takes the far end's number (a call on a line is told
        /// its new remote part) and whether the two talk.
        /// </summary>
        private static void Rejoin(Call call, string number, Call peer, bool up)
        {
            call.Peer = peer;
            call.RemoteName = GetRemoteNameFromSipBook(number);
            call.Remote = number;
            call.Up = up;
            if (call.Line != null)
                OnRemotePartUpdate?.Invoke(call.Line, new RemotePartUpdateArgs { CallId = call.Id, UUID = call.Id, RemotePart = "sip:" + number + "@" + Host });
            Update(call);
        }

        private static void Hold(Call call)
        {
            call.Held = true;
            Update(call);
            Update(call.Peer);
        }

        /// <summary>
        /// Takes the call off hold; a call ringing here is answered, and its far end with it.
        /// </summary>
        private static void Talk(Call call)
        {
            call.Held = false;
            if (call.State == State.IDLE)
            {
                call.Up = true;
                if (call.Peer != null)
                    call.Peer.Up = true;
            }
            Update(call);
            Update(call.Peer);
        }

        /// <summary>
        /// Ends the call and its far end here. A call that rang here unanswered leaves a message in
        /// the voicemail box; one ringing at a teammate ends the team's notices.
        /// </summary>
        private static void End(Call call)
        {
            if (call.State == State.RELEASED)
                return;
            Call peer = call.Peer;
            call.Peer = null;
            if (call.Line == null)
            {
                call.State = State.RELEASED;
                Unring(call);
            }
            else
            {
                Set(call, State.RELEASED);
                if (call.Direction == DIRECTION.INCOMING && !call.Answered && !call.HandedOver && VoicemailCallIsSupported())
                    Messages(call.Line, _messages + 1);
            }
            if (peer != null)
            {
                peer.Peer = null;
                End(peer);
            }
        }

        /// <summary>
        /// The call stops ringing at its teammate: its notice ends and the pickup group is told anew.
        /// </summary>
        private static void Unring(Call call)
        {
            _teamCalls.Remove(call);
            Notice(call, TeammateCalledArgs.Types.CALL_ENDED);
            _features.Tell(call, false);
            foreach (Call ringing in _teamCalls)
                _features.Tell(ringing, true);
        }

        private static void Notice(Call call, TeammateCalledArgs.Types type)
        {
            OnTeammateCall?.Invoke(_team, new TeammateCalledArgs
            {
                Type = type,
                TeammateIncomingCall = new TeammateIncomingCall { CallId = call.Id, TeammateNumber = call.Teammate, CallerNumber = call.Remote }
            });
        }

        /// <summary>
        /// The voicemail box holds count messages, none of them heard.
        /// </summary>
        private static void Messages(Line line, int count)
        {
            _messages = count;
            OnVoiceMailReceived?.Invoke(line, new VoicemailEventArgs { MessageCount = count, NewMessageCount = count });
        }

        /// <summary>
        /// Requests the same of each call of the conference (the chosen line's, else the line that holds
        /// one), then tells its new conference state.
        /// </summary>
        private static void Conference(Action<Call> request, CONF_STATE confState)
        {
            lock (_lines)
            {
                Line line = _output?.Conference != null ? _output : _lines.Find(l => l.Conference != null);
                if (line == null)
                    return;
                string conference = line.Conference;
                foreach (Call call in line.Calls.ToList())
                    request(call);
                OnCallGroup?.Invoke(line, conference, confState);
            }
        }

        /// <summary>
        /// A call on a line here shows what its two ends make of it: ringing (IDLE where it rings,
        /// DIALING where it waits), held by this end or by the far end, or talking.
        /// </summary>
        private static void Update(Call call)
        {
            if (call?.Line == null || call.State == State.RELEASED)
                return;
            State state = !call.Up ? (call.Direction == DIRECTION.INCOMING && !call.Answered ? State.IDLE : State.DIALING)
                : call.Held ? State.LOCALHELD : call.Peer?.Held == true ? State.REMOTEHELD : State.CONNECTED;
            if (state != call.State)
                Set(call, state);
        }

        /// <summary>
        /// Changes the call's state and tells it; then the line's presence (busy while it has a call)
        /// and its conference (ended below two calls) follow, and a call connected to the voicemail
        /// box hears its messages.
        /// </summary>
        private static void Set(Call call, State state)
        {
            Line line = call.Line;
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

            if (state == State.CONNECTED && call.Peer == null && call.Remote == _voicemailNumber && _messages > 0)
                Messages(line, 0);
        }
        #endregion
    }
}
