/*
 * Represents one phone call in the UI: it holds the call's state, its remote identity and which of
 * its buttons are visible, and it passes user actions to CallManager along with the call ID and
 * its satelite. State comes in through SetCallState, which resolves the remote party, recomputes
 * the margin and buttons, starts the duration timer, and on release frees the call either at once
 * or after five seconds. Handlers on static events from the proxy and the contact search feed
 * conference state, mute and contact results back into the object, and most of them run through
 * Utils.AppQueue. Dispose detaches those handlers; until it is called, the static events keep
 * every instance reachable.
 */
using System;
using System.Linq;
using System.Windows;

using Welsarex.Language;

namespace Welsarex.Lync.CI.Manager
{
    public class CallObject : CallProperties
    {
        /// <summary>
        /// Set through ShowMore; the extra buttons are shown only while this is true and the DTMF
        /// or forward button is visible.
        /// </summary>
        public bool showMore;
        public bool IsLyncContactFound;

        private string conferenceId;
        
        /// <summary>
        /// Set once UpdateButtons sees CONNECTED and never cleared here, so accept and redirect
        /// stay hidden if the call later reports IDLE again.
        /// </summary>
        private bool alreadyAnswered;
        /// <summary>
        /// Set by SetWrongNumber and cleared by SetRemote; while it is set, contact URIs and
        /// display names from the search are ignored.
        /// </summary>
        private bool wrongNumber;
        private System.Timers.Timer _callHangupTimer;
        /// <summary>
        /// Records whether the previous SetCallState ran with HasChildren, so the first update with
        /// children and the first update without them both force SetRemote.
        /// </summary>
        private bool hadChildren;
        private delegate void UIUpdaterHandler();
        public Interfaces.ISatelite Satelite { get; private set; }
        public DurationManager DurationManager { get; set; }
        public bool Fake { get; set; }
        public bool HasChildren { get; set; }

        public Interfaces.DIRECTION Direction { get; private set; }
        /// <summary>
        /// Compared with callId in mute events; while it is empty, conference events are ignored.
        /// </summary>
        public string ID = string.Empty;

        public Interfaces.CONF_STATE ConferenceState = Interfaces.CONF_STATE.ALONE;
        public Interfaces.CallSession.CallState CurrentCallState { get; private set; } = Interfaces.CallSession.CallState.RELEASED;
        private IsPhone.Phone.Call_FailureReason failure;


        /// <summary>
        /// A null satelite throws ArgumentException; the timer and DurationManager already exist by
        /// then, because they are created first.
        /// </summary>
        public CallObject(Interfaces.ISatelite satelite, 
            String id, 
            String number, 
            String name, 
            Interfaces.DIRECTION direction, 
            Boolean fake, 
            Boolean hasChildren )
        {
            _callHangupTimer = new System.Timers.Timer();
            DurationManager = new DurationManager();

            if (satelite == null)
            {
                throw new System.ArgumentException();
            }
            this.Satelite = satelite;
            // 5 × 1000 ms gives five seconds; the Elapsed handler stops the timer, so it releases
            // the call only once.
            _callHangupTimer.Interval = 5 * 1000;
            _callHangupTimer.Elapsed += _callHangupTimer_Elapsed;
            ID = id;
            Direction = direction;
            RemoteNumber = number;
            RemoteName = name;
            Fake = fake;
            HasChildren = hasChildren;
            // These are static events, so each live CallObject receives every notification and
            // filters it itself.
            Multimedia.MSearchInterface.OnContactFound += MSearchInterface_OnContactFound;
            Welsarex.Satelite.Proxy.OnCallConference += Proxy_OnConference;
            Welsarex.Satelite.Proxy.OnCallGroup += Proxy_OnGroup;
            Welsarex.Satelite.Proxy.OnCallMuteChange += Proxy_OnCallMuteChange;
            System.Console.WriteLine("CallObject register OnCallConference: " + ID);
        }

        private void UpdateButtons()
        {
            // Maps a flag to Visible or Collapsed; every button property is set through it.
            Func<Boolean, Visibility> visi = (b) => (b ? Visibility.Visible : Visibility.Collapsed);

            if (CurrentCallState == Interfaces.CallSession.CallState.CONNECTED)
            {
                alreadyAnswered = true;
            }

            // Accept is offered only for a real incoming call that is still ringing (IDLE) and has
            // not been connected before, on a satelite that supports accept; for example, an
            // incoming IDLE call on such a satelite shows accept, also shows redirect if redirect
            // is supported, and also shows hangup-and-IM once a contact is found.
            Boolean enaRedirect = Fake == false && Satelite.IsSupportsCallAccept && Direction == Interfaces.DIRECTION.INCOMING
                && CurrentCallState == Interfaces.CallSession.CallState.IDLE && alreadyAnswered == false;
            
            IsEnabledCallAccept = visi( enaRedirect );
            IsEnabledCallRedirect  = visi( enaRedirect && Satelite.IsSupportsCallRedirect );
            IsEnabledHangupAndStartIm = visi ( enaRedirect && IsLyncContactFound );
            // These are the states in which media is in progress; dialing counts too.
            Boolean enabled = CurrentCallState == Interfaces.CallSession.CallState.LOCALHELD ||
                    CurrentCallState == Interfaces.CallSession.CallState.REMOTEHELD ||
                    CurrentCallState == Interfaces.CallSession.CallState.CONNECTED ||
                    CurrentCallState == Interfaces.CallSession.CallState.DIALING;

            IsEnabledAudioSettings = visi(  enabled == true && Satelite.IsCTI == false && Fake == false );
            IsEnabledDtmf = visi( enabled == true && Satelite.IsSupportsDTMF && Fake == false );
            IsEnabledMute   = visi( enabled == true && Satelite.IsCTI == false && Fake == false );
            // Hold and forward are hidden while the call is part of a conference.
            IsEnabledCallHoldOn   = visi( enabled == true && InConference() == false && Fake == false );
            IsEnabledCallForward  = visi( enabled == true && InConference() == false && Fake == false );
            IsEnabledCallHangup   = visi( Fake == false );
            Boolean hasExtraButton = ( IsEnabledDtmf == Visibility.Visible || IsEnabledCallForward == Visibility.Visible );
            // The less and more buttons are always collapsed by this method.
            IsEnabledLess = Visibility.Collapsed;
            IsEnabledMore = Visibility.Collapsed;
            IsEnabledExtraButtons = visi(  hasExtraButton == true &&  showMore );
            // The IM button appears exactly when accept is not offered.
            IsEnabledIm = visi( Fake == false && enaRedirect == false );
            HasButtons = visi( Fake == false );
        }

        /// <summary>
        /// Removing the static handlers is what lets the object be collected; the timers are
        /// disposed after that.
        /// </summary>
        public void Dispose()
        {
            Multimedia.MSearchInterface.OnContactFound -= MSearchInterface_OnContactFound;
            Welsarex.Satelite.Proxy.OnCallConference -= Proxy_OnConference;
            Welsarex.Satelite.Proxy.OnCallGroup -= Proxy_OnGroup;
            Welsarex.Satelite.Proxy.OnCallMuteChange -= Proxy_OnCallMuteChange;
            _callHangupTimer.Dispose();
            DurationManager.Dispose();
        }

        public void Hangup()
        {
            CallManager.CallHangup(ID, Satelite);
        }

       /// <summary>
       /// Hangs up first; OpenLyncCommunication then does nothing unless a contact was found.
       /// </summary>
       internal void HangupAndStartIm()
        {
            Hangup();
            OpenLyncCommunication();
        }

        /// <summary>
        /// Satelites without accept support answer through CallTalk instead.
        /// </summary>
        public void Accept()
        {
            if( Satelite.IsSupportsCallAccept )
            {
                CallManager.CallAccept( ID, Satelite );
            }
            else
            {
                CallManager.CallTalk( ID, Satelite );
            }
        }

        /// <summary>
        /// Does nothing when the satelite cannot redirect.
        /// </summary>
        public void Redirect( string number )
        {
            if( Satelite.IsSupportsCallRedirect )
            {
                CallManager.CallRedirect( ID, Satelite, number );
            }
        }

        public void Hold()
        {
            CallManager.CallHold(ID, Satelite);
        }

        public void Talk()
        {
            CallManager.CallTalk(ID, Satelite);
        }

        public void Mute()
        {
            CallManager.CallMute(ID, Satelite);
            // IsMute is set locally without waiting for OnCallMuteChange; the message refresh is
            // queued so that it runs through AppQueue like the other UI updates.
            IsMute = true;
            Utils.AppQueue(() => {
                UpdateDurationMessage();
            });
        }

        public void Unmute()
        {
            CallManager.CallUnmute(ID, Satelite);
            IsMute = false;
            Utils.AppQueue(() => {
                UpdateDurationMessage();
            });
        }

        public void Conference()
        {
            CallManager.CallConference(ID, Satelite);
        }

        public void VideoToggle()
        {
            CallManager.CallVideoToggle();
        }

        public string DurationTooltip{
            get {
                // Builds lines for name and number, a blank line, the start time, and then the
                // duration with no trailing newline.
                string s = LangManager.GetValue("LABEL_NAME", "Name:") + " " + RemoteName + "\n";
                s += LangManager.GetValue("LABEL_NUMBER", "Number:") + " " + RemoteNumber + "\n";
                s += "\n";
                s += LangManager.GetValue("LABEL_CALLSTART", "Start:") + " " + DurationManager.StartDateTime + "\n";
                s += DurationManager.Duration;
                return s;
            }
        }
        internal void ShowMore(bool value)
        {
            showMore = value;
            UpdateButtons();
        }

        /// <summary>
        /// The order matters: the remote party and the buttons are updated even for fake calls, and
        /// the state handling below is skipped for them.
        /// </summary>
        public void SetCallState(Interfaces.CallSession.CallState state,
                                IsPhone.Phone.Call_FailureReason failure,
                                Interfaces.DIRECTION direction,
                                string remoteName,
                                string remoteNumber,
                                string ourNumber)
        {
            CurrentCallState = state;
            Direction = direction;
            this.failure = failure;
            
            // For a plain call, force is the previous hadChildren, so a call that has just lost
            // its children resolves its remote again even if the number is unchanged.
            if (!HasChildren && !Fake && !InConference())
            {
                SetRemote(remoteNumber, hadChildren);
                hadChildren = false;
            }
            if (HasChildren)
            {
                // For example, on the first update with children hadChildren is false, so
                // SetRemote(ourNumber, true) runs; on later updates it runs only if ourNumber
                // changes.
                bool first = hadChildren == false;
                hadChildren = true;
                if (!string.IsNullOrEmpty(ourNumber))
                {
                    SetRemote(ourNumber, first);
                }
            }
            UpdateMargin();
            UpdateButtons();

            if (Fake)
            {
                return;
            }

            // An IDLE call is not held and does not start the duration timer.
            if (CurrentCallState == Interfaces.CallSession.CallState.IDLE)
            {
                IsHeld = false;
            }
            else if (CurrentCallState == Interfaces.CallSession.CallState.CONNECTED)
            {
                SetCallStateActive();
            }
            else if (CurrentCallState == Interfaces.CallSession.CallState.LOCALHELD ||
              CurrentCallState == Interfaces.CallSession.CallState.DIALING ||
              CurrentCallState == Interfaces.CallSession.CallState.REMOTEHELD)
            {

                // DIALING falls into the active branch, so the duration counts from the start of
                // dialing.
                if ((CurrentCallState == Interfaces.CallSession.CallState.LOCALHELD || 
                    CurrentCallState == Interfaces.CallSession.CallState.REMOTEHELD))
                {
                    IsHeld = true;
                }
                else
                {
                    SetCallStateActive();
                }
            }
            else
            {//released
                System.Console.WriteLine("CALL " + RemoteNumber + " RELEASED");

                IsHeld = false;
                DurationManager.StopDurationTimer();
                ConferenceState = Interfaces.CONF_STATE.ALONE;

                // A normal end or a remote rejection frees the call at once; any other reason
                // keeps it for five seconds so that the failure text can be seen.
                if (failure == IsPhone.Phone.Call_FailureReason.NORMAL ||
                    failure == IsPhone.Phone.Call_FailureReason.REMOTEREJECTED)
                {
                    CallManager.CallRelease(ID);
                }
                else
                {
                    //if call was not establiched delete call in 5 sec
                    _callHangupTimer.Start();
                }
            }
            // Runs for every non-fake update so that the message matches the new state.
            UpdateDurationMessage();
        }

        private void UpdateMargin()
        {
            // Child, fake and conference rows are indented 20 px to the left.
            bool indent = HasChildren || Fake || InConference();
            MyMargin = indent ? new Thickness(20, 0, 0, 0) : new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// Besides returning text, WRONGNUMBER and USERNOTREGISTERED call SetWrongNumber; any
        /// reason not listed maps to "Service unavailable".
        /// </summary>
        private string GetFailureText(IsPhone.Phone.Call_FailureReason failure)
        {
            string text = string.Empty;
            switch (failure)
            {
                case IsPhone.Phone.Call_FailureReason.NORMAL:
                case IsPhone.Phone.Call_FailureReason.REMOTEREJECTED:
                case IsPhone.Phone.Call_FailureReason.UNDEFINED:
                    text = LangManager.GetValue("MSG_ERROR_CALLRELEASED", "Call Released");
                    break;
                case IsPhone.Phone.Call_FailureReason.WRONGNUMBER:
                    text = LangManager.GetValue("MSG_ERROR_WRONGNUMBER", "Wrong number");
                    SetWrongNumber();
                    break;
                case IsPhone.Phone.Call_FailureReason.USERNOTREGISTERED:
                    text = LangManager.GetValue("MSG_ERROR_USERUNAVAILABLE", "User unavailable");
                    SetWrongNumber();
                    break;
                case IsPhone.Phone.Call_FailureReason.NOREPLY:
                    text = LangManager.GetValue("MSG_ERROR_NOANSWER", "No answer from user");
                    break;
                case IsPhone.Phone.Call_FailureReason.CALLREJECTED:
                    text = LangManager.GetValue("MSG_ERROR_CALLREJECTED", "Call rejected");
                    break;
                case IsPhone.Phone.Call_FailureReason.UNSUPPORTED_MEDIA:
                    text = LangManager.GetValue("MSG_ERROR_UNSUPPORTED_MEDIA", "Unsupported media type");
                    break;
                case IsPhone.Phone.Call_FailureReason.INTERNAL_SERVER_ERROR:
                    text = LangManager.GetValue("MSG_ERROR_SERVER_ERROR", "Server error");
                    break;
                default:
                    text = LangManager.GetValue("MSG_ERROR_SERVICEUNAVAILABLE", "Service unavailable");
                    break;
            }

            return text;
        }

        private void SetCallStateActive()
        {
            System.Console.WriteLine("CALL " + RemoteNumber + " ACTIVE Conf:" + ConferenceState.ToString());
            IsHeld = false;

            // Starts timing only while DurationSec is zero or less, so repeated CONNECTED updates
            // and resuming from hold do not restart the count.
            if (DurationManager.DurationSec <= 0)
            {
                DurationManager.StartDurationTimer();
            }
        }

        private void SetWrongNumber()
        {
            // Shows the number as the name and drops the contact URI; wrongNumber then blocks
            // later search results from changing them.
            ContactUri = "";
            RemoteName = RemoteNumber;
            wrongNumber = true;
        }

        internal void SetRemote(string number, bool force = false)
        {
            // An unchanged number is skipped unless force is set, which avoids repeating the three
            // lookups below.
            if (RemoteNumber == number && !force)
            {
                return;
            }
            wrongNumber = false;
            RemoteNumber = number;
            // Takes the name from the SIP book, queries the directory under this call's ID, and
            // starts a contact search whose result arrives through OnContactFound.
            RemoteName = Welsarex.Satelite.Proxy.GetRemoteNameFromSipBook(number);
            Welsarex.Satelite.Proxy.QueryEnterpriseDirectory(number, ID);
            SearchContact(number);

        }

        public bool InConference()
        {
            return ConferenceState == Interfaces.CONF_STATE.CONF || 
                ConferenceState == Interfaces.CONF_STATE.CONFHELD;
        }

        public void SearchContact(string number)
        {
            // The number is used both as the query and as the search ID, and OnContactFound
            // matches that ID against RemoteNumber.
            Multimedia.MSearchInterface.SearchContact(number, number);
        }
        public void OpenLyncCommunication()
        {
            if (IsLyncContactFound)
            {
                CallManager.OpenLyncCommunication(ContactUri);
            }
        }
        private void _callHangupTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // With no SynchronizingObject set, Elapsed runs on a thread-pool thread; stopping the
            // timer first keeps it from firing again.
            _callHangupTimer.Stop();
            CallManager.CallRelease(ID);
        }

        /// <summary>
        /// Callback called by module "Multimedia" after a contact search has been proceeded.
        /// </summary>
        private void MSearchInterface_OnContactFound(bool isFound, string contactUri, string displayName, string searchId)
        {
            Utils.AppQueue(() => {
                // Results for a number that is no longer current, or failed searches, are dropped.
                if (RemoteNumber != searchId || !isFound)
                {
                    return;
                }

                try
                {
                    // For a wrong number the URI stays empty, but the contact is still marked
                    // found and the buttons are refreshed.
                    if (!wrongNumber)
                    {
                        ContactUri = contactUri;
                    }
                    IsLyncContactFound = true;
                    UpdateButtons();
                    ReplaceRemoteName(displayName, searchId);
                }
                catch (Exception e)
                {
                    Interfaces.ExtensionMethods.Log(e, "MSearchInterface_OnContactFound");
                }
            });
        }

        /// <summary>
        /// Counts only letters, so digits, spaces and punctuation are not included.
        /// </summary>
        private static int LetterCount(string str) {
            return str.Where(c => Char.IsLetter(c)).Count();
        }
        /// <summary>
        /// Prefers the name with more letters, and on a tie the longer one; for example, "+49 301"
        /// (0 letters) is replaced by "Sales" (5), and "Desk" is replaced by "Desk 2" (4 letters
        /// each, length 4 &lt; 6).
        /// </summary>
        private static bool ShouldReplaceRemoteNameBy(string oldRemoteName, string newRemoteName) {
            if (oldRemoteName == null) {
                return true;
            }
            if (newRemoteName == null) {
                return false;
            }
            return LetterCount(oldRemoteName) < LetterCount(newRemoteName) || (
                    LetterCount(oldRemoteName) == LetterCount(newRemoteName) &&
                    oldRemoteName.Length < newRemoteName.Length
                );
        }

        public void ReplaceRemoteName(string displayName, string number)
        {
            if (wrongNumber)
            {
                return;
            }

            // Trimmed before the comparison, so padding does not win a length tie.
            displayName = displayName?.Trim();

            // Applies only while the number is still this call's remote number.
            if (RemoteNumber == number && ShouldReplaceRemoteNameBy(RemoteName, displayName))
            {
                RemoteName = displayName;
            }
        }

        private void Proxy_OnConference(Interfaces.ISatelite sender, string id, Interfaces.CONF_STATE confState)
        {
            System.Console.WriteLine("Proxy_OnConference: " + confState);
            Utils.AppQueue(() =>
            {
                // Ignores other satelites and calls with an empty ID; any call on the same
                // satelite takes the new state and remembers the conference ID for Proxy_OnGroup.
                if (Satelite.ID != sender.ID || string.IsNullOrEmpty(ID))
                {
                    System.Console.WriteLine("Proxy_OnConference return: " + ID + " " + id);
                    return;
                }
                this.ConferenceState = confState;
                this.conferenceId = id;
                
            });
        }

        private void Proxy_OnGroup(Interfaces.ISatelite sender, string id, Interfaces.CONF_STATE confState)
        {
            // Unlike the other handlers this runs directly, not through AppQueue, and it applies
            // only to the conference recorded by Proxy_OnConference.
            if (this.conferenceId != id)
            {
                return;
            }
            this.ConferenceState = confState;
        }

        /// <summary>
        /// Priority order is conference, then held conference, then mute, then call state; for
        /// example, a muted connected call shows "(Mute)" and an unmuted one shows an empty
        /// message.
        /// </summary>
        private void UpdateDurationMessage()
        {
            if (ConferenceState == Interfaces.CONF_STATE.CONF)
            {
                DurationManager.DurationMessage = "(Conference)";
                return;
            }

            if (ConferenceState == Interfaces.CONF_STATE.CONFHELD)
            {
                DurationManager.DurationMessage = "(Conference Held)";
                return;
            }

            if (IsMute)
            {
                DurationManager.DurationMessage = LangManager.GetValue("MSG_MUTE", "(Mute)");
                return;
            }

            // An IDLE call whose direction is neither OUTGOING nor INCOMING keeps its previous
            // message.
            if (CurrentCallState == Interfaces.CallSession.CallState.IDLE)
            {
                if (Direction == Interfaces.DIRECTION.OUTGOING)
                {
                    // Prompting to lift the handset applies only to CTI satelites that support it.
                    if (Satelite.IsSupportsLiftHandset && Satelite.IsCTI)
                    {
                        DurationManager.DurationMessage = LangManager.GetValue("MSG_LIFTHANDSET", "Lift handset to start phone call" );
                    }
                    else
                    {
                        DurationManager.DurationMessage = LangManager.GetValue("MSG_RINGING", "(Ringing)");
                    }
                }
                else if (Direction == Interfaces.DIRECTION.INCOMING)
                {
                    DurationManager.DurationMessage = LangManager.GetValue("MSG_ALERTING", "(calling you)");
                }
            }
            else if (CurrentCallState == Interfaces.CallSession.CallState.DIALING)
            {
                DurationManager.DurationMessage = LangManager.GetValue("MSG_RINGING", "(Ringing)");
            }
            else if (CurrentCallState == Interfaces.CallSession.CallState.REMOTEHELD)
            {
                DurationManager.DurationMessage = LangManager.GetValue("MSG_REMOTEHELD", "(Remote Held)");
            }
            else if (CurrentCallState == Interfaces.CallSession.CallState.RELEASED)
            {
                // A released call shows its failure text, which can also mark the number as wrong.
                DurationManager.DurationMessage = GetFailureText(failure);
            }
            else
            {
                DurationManager.DurationMessage = "";
            }
        }

        /// <summary>
        /// Applies the event only to this call: same satelite and same call ID.
        /// </summary>
        private void Proxy_OnCallMuteChange(Interfaces.ISatelite sender, string callId, bool isMute)
        {
            Utils.AppQueue(() => {
                // Applies only when both the satelite and the call ID match.
                if (Satelite.ID != sender.ID || ID != callId)
                    return;
                IsMute = isMute;
                UpdateDurationMessage();
            });
        }


        /// <summary>
        /// Returns true as soon as this call's ID appears in the list, and false if it never does,
        /// including for an empty list.
        /// </summary>
        private bool checkInConf(string[] participantList)
        {
            foreach (string id in participantList)
            {
                if (ID == id)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
