/*
 * Keeps the list of active calls for the client and connects the telephony proxy's events to the
 * call window and the toaster window. LoadFirstWindow creates both windows, which the handlers and
 * actions below use. Start subscribes static handlers to Proxy events, and Dispose detaches them.
 * Most handlers queue their work through Utils.AppQueue, then add, update or remove CallObject
 * entries in the shared State.Calls and raise CallsStateChanged. The public Call* methods pass
 * user actions to Proxy by call id and satellite, and several of them also remove that call from
 * the toaster.
 */
using Interfaces;
using IsPhone.Number;
using Welsarex.Satelite;
using Microsoft.Lync.Model.Conversation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Welsarex.Lync.CI.Manager.Settings;
using Welsarex.DialPlan;

using Welsarex.ConsoleLog;
using Welsarex.Lync.CI.Manager;
using Welsarex.PopUp;
using Welsarex.Log;

namespace Welsarex.Lync.CI.Manager
{
    /// <summary>
    /// Payload for CallsStateChanged; OnCallsStateChanged passes State.Calls itself, so subscribers
    /// get the live collection rather than a snapshot.
    /// </summary>
    public class CallsStateChangedArgs : EventArgs
    {
        public ObservableCollection<CallObject> Calls { get; private set; }
        public CONF_STATE ConferenceState { get; private set; }
        public DIRECTION Direction { get; private set; }

        public CallsStateChangedArgs(ObservableCollection<CallObject> calls, CONF_STATE conferenceState, DIRECTION direction)
        {
            Calls = calls;
            Direction = direction;
            ConferenceState = conferenceState;
        }
    }

    public static class CallManager
    {
        #region DELEGATES
        public delegate void VoiceMailReceived(int newCount);
        public delegate void IsVideoHandler(bool isVideo);
        #endregion

        /// <summary>
        /// Stays null until LoadFirstWindow runs; later calls to LoadFirstWindow replace it.
        /// </summary>
        private static CallWindow _callWindow = null;
        public static CallWindow CallWindow { get { return _callWindow; } }

        private static ToasterWindow _toasterWindow = null;

        /// <summary>
        /// Last call matched or created by Proxy_OnCallStateChanged; it is assigned and read only
        /// inside that handler's queued work.
        /// </summary>
        private static CallObject _currentCallObject = null;
        private static string ConfId = string.Empty;

        public static event EventHandler<VoicemailEventArgs> OnVoiceMailReceived;
        public static event EventHandler<CallsStateChangedArgs> CallsStateChanged;

        /// <summary>
        /// Mutable state shared by every handler; the conference state starts as ALONE and the call
        /// list starts empty.
        /// </summary>
        public class CallsState
        {
            public CONF_STATE ConferenceState { get; set; }
            public ObservableCollection<CallObject> Calls { get; set; }

            public CallsState()
            {
                ConferenceState = CONF_STATE.ALONE;
                Calls = new ObservableCollection<CallObject>();
            }
        }

        public static CallsState State { get; private set; }

        /// <summary>
        /// Creates State once, so handlers and public methods never see a null State or a null
        /// Calls list.
        /// </summary>
        static CallManager()
        {
            State = new CallsState();
        }

        [STAThread]
        public static void LoadFirstWindow()
        {
            // Both windows are built inside Utils.AppWait, and the call window's event wiring is
            // done there as well.
            Utils.AppWait(() =>
            {
                // On a repeated load, the handlers are first detached from the previous window, so
                // the replaced window no longer invokes callWindowResized.
                if (_callWindow != null)
                {
                    _callWindow.LocationChanged -= callWindowResized;
                    _callWindow.SizeChanged -= callWindowResized;
                }

                _callWindow = new CallWindow();
                // Closing the ask-dial control hides it again through ControlAskDial_OnClose.
                _callWindow.AskDial.OnClose += ControlAskDial_OnClose;
                // The window is shown while Hidden, so it is loaded without becoming visible;
                // ShowCallWindow, ShowAskDialWindow and ActivateCallWindow later decide when it
                // appears.
                _callWindow.Visibility = System.Windows.Visibility.Hidden;
                _callWindow.Show();

                _callWindow.LocationChanged += callWindowResized;
                _callWindow.SizeChanged += callWindowResized;

                _toasterWindow = new ToasterWindow();
                _toasterWindow.Visibility = System.Windows.Visibility.Hidden;
                _toasterWindow.Show();
            });
        }

        private static void callWindowResized(object sender, EventArgs e)
        {
        }



        private static void ControlAskDial_OnClose()
        {
            _callWindow.ShowAskDialWindow(false, false, false, DIRECTION.OUTGOING);
        }

        /// <summary>
        /// Every call adds another subscription, so calling Start twice handles each event twice;
        /// Dispose removes one set.
        /// </summary>
        public static void Start()
        {
            Proxy.OnCallIncomming += new CallIncommingHandler(Proxy_OnCallIncomming);
            Proxy.OnCallStateChanged += new EventHandler<CallStateArgs>(Proxy_OnCallStateChanged);
            Proxy.OnVoiceMailReceived += new EventHandler<VoicemailEventArgs>(Proxy_OnVoiceMailReceived);
            Proxy.OnRemotePartUpdate += new EventHandler<RemotePartUpdateArgs>(Proxy_OnRemotePartUpdate);
            Proxy.OnNameFound += new EventHandler<NameFoundArgs>(Proxy_OnNameFound);
            Proxy.OnTeammateCall += new EventHandler<TeammateCalledArgs>(Proxy_OnTeammateCall);
            Proxy.OnCallConference += Proxy_OnCallConference;
            Proxy.OnCallGroup += Proxy_OnCallGroup;

            TryRegisterPickupGroups();


        }

        /// <summary>
        /// Group and conference events behave the same way: the group or conference id is ignored,
        /// the new conference state overwrites State, and subscribers are notified with
        /// BIDIRECTIONAL.
        /// </summary>
        private static void Proxy_OnCallGroup(ISatelite sender, string groupId, CONF_STATE confState)
        {
            State.ConferenceState = confState;
            OnCallsStateChanged(DIRECTION.BIDIRECTIONAL);
        }

        private static void Proxy_OnCallConference(ISatelite sender, string id, CONF_STATE confState)
        {
            State.ConferenceState = confState;
            OnCallsStateChanged(DIRECTION.BIDIRECTIONAL);
        }

        private static IFeatureCallsService featureServices;

        /// <summary>
        /// Polls on a pool thread about once a second until the proxy returns feature services. It
        /// gives up silently after 100 failures, which means 99 delays or roughly 99 seconds. If
        /// the services appear on the third try, there are two delays, the pickup-group handler is
        /// attached, and the loop ends because featureServices is no longer null.
        /// </summary>
        private static void TryRegisterPickupGroups()
        {
            Task.Run(async () => 
            {
                int attempts = 0;
                while (featureServices == null)
                {
                    featureServices = Proxy.GetFeatureCallsServices();

                    if (featureServices == null)
                    {
                        attempts++;
                        if (attempts == 100)
                        {
                            return;
                        }

                        await Task.Delay(1000).ConfigureAwait(false);
                        continue;
                    }

                    featureServices.PickupGroupStatusChanged += FeatureServices_PickupGroupStatusChanged;
                };
            });
        }

        /// <summary>
        /// Does nothing while featureServices is still null, for example before
        /// TryRegisterPickupGroups has succeeded or after Dispose.
        /// </summary>
        public static void PickupCall()
        {
            Task.Run(() => featureServices?.PickupCall());
        }

        /// <summary>
        /// The status may arrive on any thread, so the toaster update is queued. It is skipped if
        /// LoadFirstWindow has not created the toaster.
        /// </summary>
        private static void FeatureServices_PickupGroupStatusChanged(object sender, PickupGroupArgs e)
        {
            Utils.AppQueue(() => 
            {
                if (_toasterWindow != null)
                {
                    _toasterWindow.SetPickupGroupStatus(e);
                }
            });
        }

        /// <summary>
        /// Clearing featureServices lets a later Start poll for it again. State.Calls and the
        /// windows are not touched.
        /// </summary>
        public static void Dispose()
        {
            Proxy.OnCallIncomming -= Proxy_OnCallIncomming;
            Proxy.OnCallStateChanged -= Proxy_OnCallStateChanged;
            Proxy.OnVoiceMailReceived -= Proxy_OnVoiceMailReceived;
            Proxy.OnRemotePartUpdate -= Proxy_OnRemotePartUpdate;
            Proxy.OnNameFound -= Proxy_OnNameFound;
            Proxy.OnTeammateCall -= Proxy_OnTeammateCall;
            Proxy.OnCallConference -= Proxy_OnCallConference;
            Proxy.OnCallGroup -= Proxy_OnCallGroup;
            if (featureServices != null)
                featureServices.PickupGroupStatusChanged -= FeatureServices_PickupGroupStatusChanged;
            featureServices = null;
        }

        public static void WinResetPos()
        {
            if (_callWindow != null)
            {
                _callWindow.LoadDefaultPos();
            }
        }

        /// <summary>
        /// Any failure is logged under "CallVoicemail" and not rethrown.
        /// </summary>
        public static void CallVoicemail()
        {
            try
            {
                CoreManager.GotoVoicemail();
            }
            catch (Exception ex)
            {
                ex.Log("CallVoicemail");
            }
        }
        /// <summary>
        /// A null or empty number is ignored and not recorded. Otherwise the number is added to the
        /// dialed history and saved on the caller's thread before the call is placed on a pool
        /// thread.
        /// </summary>
        public static void CallInitiate(string number)
        {
            if (string.IsNullOrEmpty(number))
            {
                return;
            }

            UcatlSettings.Instance.AddDialedNumber(number);
            UcatlSettings.Instance.Save();

            Task.Run(() => 
            {
                callInitiate(number, null);
            });
        }


        /// <summary>
        /// Unlike the single-argument overload, this one records no dialed history and places the
        /// call on the caller's thread.
        /// </summary>
        public static void CallInitiate(string number, Participant contact)
        {
            if (string.IsNullOrEmpty(number))
            {
                return;
            }

            callInitiate(number, contact);
        }

        /// <summary>
        /// Accepts with the current Proxy.IsEnabledVideo setting. The first tracked call with this
        /// id is then removed from the toaster; an unknown id only sends the accept.
        /// </summary>
        public static void CallAccept(string id, ISatelite satelite)
        {
            Proxy.BeginCallAccept(satelite, Proxy.IsEnabledVideo, id);

            List<CallObject> calls = State.Calls
                       .Where(call => call.ID == id)
                       .ToList();

            if (calls.Count == 0)
            {
                return;
            }

            _toasterWindow.DelData(calls[0]);
        }
        /// <summary>
        /// The redirect goes directly to the satellite rather than through Proxy. With a null
        /// satellite no redirect is sent, but a matching toaster entry is still removed.
        /// </summary>
        public static void CallRedirect(string id, ISatelite satelite, string number)
        {
            if (satelite != null)
                satelite.CallRedirect(id, number);

            List<CallObject> calls = State.Calls
                       .Where(call => call.ID == id)
                       .ToList();

            if (calls.Count == 0)
            {
                return;
            }

            _toasterWindow.DelData(calls[0]);
        }
        public static void CallForward(string id, ISatelite satelite, string number)
        {
            Proxy.BeginCallForward(satelite, id, number);
        }
        public static void CallConference(string id, ISatelite satelite)
        {
            Proxy.BeginCallConference(satelite, id);
        }
        /// <summary>
        /// Mute and unmute share BeginCallMute and differ only in the boolean flag.
        /// </summary>
        public static void CallMute(string id, ISatelite satelite)
        {
            Proxy.BeginCallMute(satelite, id, true);
        }

        public static void CallUnmute(string id, ISatelite satelite)
        {
            Proxy.BeginCallMute(satelite, id, false);
        }

        public static void CallHold(string id, ISatelite satelite)
        {
            Proxy.BeginCallHold(satelite, id);
        }


        /// <summary>
        /// Each call's RemoteNumber is normalized with the dial-plan NORMALIZATION rules and
        /// compared exactly with number, so the caller must pass an already normalized number. The
        /// id of the first match is returned, or null if there is none.
        /// </summary>
        internal static string CallIdFor(string number)
        {
            foreach (CallObject call in State.Calls)
            {
                if (CoreManager.LyncSearchRule.ConvertRules(call.RemoteNumber, DialPlanManager.Purpose.NORMALIZATION) == number)
                {
                    return call.ID;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike CallAccept, the toaster removal here is guarded with a count check instead of an
        /// early return.
        /// </summary>
        public static void CallTalk(string id, ISatelite satelite)
        {
            Proxy.BeginCallTalk(satelite, id);

            List<CallObject> calls = State.Calls
                       .Where(call => call.ID == id)
                       .ToList();

            if (calls.Count > 0)
            {
                _toasterWindow.DelData(calls[0]);
            }
        }

        /// <summary>
        /// No call id is given; the re-invite carries the current video setting, while
        /// CallVideoRemove always sends false.
        /// </summary>
        public static void CallVideoToggle()
        {
            Proxy.BeginCallVideoReinvite(Proxy.IsEnabledVideo);
        }

        public static void CallVideoRemove()
        {
            Proxy.BeginCallVideoReinvite(false);
        }

        /// <summary>
        /// Sends the release, clears the toaster at once, and then queues CallRelease. The call
        /// therefore leaves State.Calls without waiting for a RELEASED event, which for non-CTI
        /// satellites does not remove calls itself.
        /// </summary>
        public static void CallHangup(string id, ISatelite satelite)
        {
            Proxy.BeginCallRelease(satelite, id);

            List<CallObject> calls = State.Calls
                       .Where(call => call.ID == id)
                       .ToList();

            if (calls.Count > 0)
            {
                _toasterWindow.DelData(calls[0]);
            }

            CallRelease(id);
        }

        /// <summary>
        /// The queued work disposes the call, removes it from the toaster and the list, and then
        /// notifies subscribers. An unknown id, or a second release of the same id, finds nothing
        /// and does nothing.
        /// </summary>
        public static void CallRelease(string id)
        {
            Utils.AppQueue(() =>
            {
                List<CallObject> calls = State.Calls
                   .Where(call => call.ID == id)
                   .ToList();

                if (calls.Count == 0)
                {
                    return;
                }

                calls[0].Dispose();
                _toasterWindow.DelData(calls[0]);
                State.Calls.Remove(calls[0]);
                OnCallsStateChanged(DIRECTION.BIDIRECTIONAL);

                ConsoleLog.Log.WriteLine("Call count: " + State.Calls.Count);
            });
        }

        /// <summary>
        /// Sender is null because the class is static. An exception thrown by a subscriber is
        /// logged here instead of reaching the handler that changed state, and it stops any
        /// subscribers after it in the invocation list.
        /// </summary>
        private static void OnCallsStateChanged(DIRECTION direction)
        {
            try
            {
                if (CallsStateChanged != null)
                {
                    CallsStateChanged(null, new CallsStateChangedArgs(State.Calls, State.ConferenceState, direction));
                }
            }
            catch (Exception ex)
            {
                ex.Log("OnCallsStateChanged");
            }
        }

       
        public static void CallReleaseAll()
        {
            Proxy.BeginCallReleaseAll();
        }

       

        public static void OpenLyncCommunication(string contactId)
        {
            LyncComManager.BeginCreateCommunication(contactId);
        }

        /// <summary>
        /// Only true has an effect: it asks Proxy to release every call. False does nothing.
        /// </summary>
        public static void DisableMenu(bool isDisable)
        {
            if (isDisable == true)
                CallReleaseAll();
        }

        public static void OpenDialpad()
        {
            _callWindow.ShowCallWindow(SettingsProperty.Instance.CallWinInForeground);
        }

        /// <summary>
        /// Needs a contact id and at least one of the three numbers; otherwise no dialog is shown.
        /// </summary>
        public static void ShowAskDial(string contactId, string workNumber, string homeNumber, string mobileNumber)
        {
            if (string.IsNullOrEmpty(contactId)) return;

            if (string.IsNullOrEmpty(workNumber) == true && string.IsNullOrEmpty(homeNumber) == true && string.IsNullOrEmpty(mobileNumber) == true) return;

            _callWindow.AskDial.SetData(contactId, workNumber, homeNumber, mobileNumber);
            _callWindow.ShowAskDialWindow(true, true, false, DIRECTION.OUTGOING);
        }

        /// <summary>
        /// Each new call gets a fresh GUID string as its id. Failures from Proxy.CallNew are logged
        /// under "callInitiate".
        /// </summary>
        private static void callInitiate(string number, Participant participant)
        {
            try
            {
                Proxy.CallNew(System.Guid.NewGuid().ToString(), number);
            }
            catch (Exception ex)
            {
                ex.Log("callInitiate");
            }
        }

        /// <summary>
        /// A call that arrives already RELEASED is dropped before anything is queued. A known id
        /// reuses the existing CallObject. A new id is added, the call window's ask-dial view is
        /// updated, and subscribers are notified with the event's direction.
        /// </summary>
        private static void Proxy_OnCallIncomming(ISatelite sender, string id, string remoteNumber, string remoteName, CallSession.CallState state, DIRECTION direction, bool isVideo)
        {
            if (state == CallSession.CallState.RELEASED)
            {
                return;
            }

            Utils.AppQueue(() =>
            {
                List<CallObject> calls = State.Calls.Where(m => m.ID == id).ToList();

                // The new CallObject is built eagerly, but it is stored only when calls is empty;
                // otherwise the existing entry is used.
                CallObject callIn = calls.Count > 0 ? calls[0] : new CallObject(sender, id, remoteNumber, remoteName, direction, false, false);

                if (calls.Count == 0)
                {
                    AddToCallCollection(callIn);

                    _callWindow.ShowAskDialWindow(false, false, SettingsProperty.Instance.CallWinInForeground, DIRECTION.INCOMING);

                    OnCallsStateChanged(direction);
                }

                // A toaster entry is shown only for incoming calls, only with ToasterInOpen set
                // and do-not-disturb off, and for a repeat event only if the toaster does not
                // already hold the call.
                if (direction == DIRECTION.INCOMING)
                {
                    if (SettingsProperty.Instance.ToasterInOpen && !LyncComManager.DoNotDisturb())
                    {
                        if (calls.Count == 0 || !_toasterWindow.HasAllCalls(calls))
                        {
                            _toasterWindow.SetData(callIn);
                        }
                    }
                }

                ConsoleLog.Log.WriteLine("Call count: " + State.Calls.Count);
            });
        }

        /// <summary>
        /// Answers the directory and contact lookups started in AddToCallCollection; the result
        /// updates the first call with the matching id and is dropped if that call is already gone.
        /// </summary>
        private static void Proxy_OnNameFound(object sender, NameFoundArgs e)
        {
            Utils.AppQueue(() =>
            {
                List<CallObject> calls = State.Calls
                   .Where(callObject => callObject.ID == e.CallId)
                   .ToList();

                if (calls.Count > 0)
                {
                    calls[0].ReplaceRemoteName(e.Name, e.Number);
                }

            });
        }

        /// <summary>
        /// Teammate calls are kept only in the toaster and are never added to State.Calls;
        /// CALL_ENDED removes the entry by its CallId.
        /// </summary>
        private static void Proxy_OnTeammateCall(object sender, TeammateCalledArgs e)
        {
            Utils.AppQueue(() =>
            {
                if (e.Type == TeammateCalledArgs.Types.CALL_STARTED)
                    _toasterWindow.AddTeammateCall(e.TeammateIncomingCall);

                if (e.Type == TeammateCalledArgs.Types.CALL_ENDED)
                    _toasterWindow.RemoveTeammateCall(e.TeammateIncomingCall.CallId);
            });
        }

        /// <summary>
        /// The log line prints CallId, but the call is matched on UUID.
        /// </summary>
        private static void Proxy_OnRemotePartUpdate(object sender, RemotePartUpdateArgs e)
        {
            ConsoleLog.Log.WriteLine("Proxy_OnRemotePartUpdate " + e.CallId + " " + e.RemotePart);

            Utils.AppQueue(() =>
            {
                // Both ids are lowercased, so the match ignores case.
                CallObject call = State.Calls.FirstOrDefault((c) => c.ID.ToLower() == e.UUID.ToLower());

                if (call == null)
                {
                    return;
                }

                // The stored number is the SipUriUser part of the parsed RemotePart, not the raw
                // remote part.
                string number = Spliter.Parse(e.RemotePart).SipUriUser;

                call.SetRemote(number, true);
            });
        }

        /// <summary>
        /// Main state handler. It finds or creates the call, updates its fields, notifies
        /// subscribers, and acts on state transitions by activating the window on CONNECTED and
        /// removing CTI calls on RELEASED.
        /// </summary>
        private static void Proxy_OnCallStateChanged(object sender, CallStateArgs e)
        {
            ConsoleLog.Log.WriteLine("Proxy_OnCallStateChanged " + e.CallId + " " + e.Direction.ToString() + " " + e.State.ToString());

            Utils.AppQueue(() =>
            {
                List<CallObject> calls = State.Calls
                   .Where(call => call.ID == e.CallId)
                   .ToList();

                if (calls.Count > 0)
                {
                    _currentCallObject = calls[0];
                }
                else
                {
                    // An unknown call id that arrives already released with WRONGNUMBER or NORMAL
                    // is dropped, so a call that never got tracked is not added just to be removed
                    // again.
                    bool isFailedCall =
                        (e.CallFailureReason == IsPhone.Phone.Call_FailureReason.WRONGNUMBER ||
                        e.CallFailureReason == IsPhone.Phone.Call_FailureReason.NORMAL);

                    // Only released calls with a WRONGNUMBER or NORMAL reason are skipped; a
                    // released unknown call with any other reason is still added and then updated.
                    if (e.State == CallSession.CallState.RELEASED && isFailedCall)
                    {
                        return;
                    }

                    _currentCallObject = new CallObject(sender as ISatelite, e.CallId, e.RemoteNumber, e.RemoteName, e.Direction, e.Fake, e.HasChildren);

                    AddToCallCollection(_currentCallObject);

                    OnCallsStateChanged(e.Direction);

                    ConsoleLog.Log.WriteLine("Call count: " + State.Calls.Count);
                }

                // For a call with children the remote number is left unchanged; otherwise
                // SetRemote runs only when the number actually differs.
                if (_currentCallObject.RemoteNumber != e.RemoteNumber && e.HasChildren == false)
                {
                    _currentCallObject.SetRemote(e.RemoteNumber, false);
                }

                // This is computed before SetCallState, so it compares the stored state with the
                // incoming one. A second CONNECTED event for the same call therefore still
                // notifies subscribers but does not reactivate the window or touch the toaster.
                bool repeatState = _currentCallObject.CurrentCallState == e.State;

                _currentCallObject.Fake = e.Fake;
                _currentCallObject.HasChildren = e.HasChildren;
                _currentCallObject.SetCallState(e.State, e.CallFailureReason, e.Direction, e.RemoteName, e.RemoteNumber, e.OurNumber);

                OnCallsStateChanged(e.Direction);

                if (repeatState == false)
                {
                    // The window settings depend on direction, so a BIDIRECTIONAL call activates
                    // no window, but its toaster entry is still removed.
                    if (e.State == CallSession.CallState.CONNECTED)
                    {
                        if (e.Direction == DIRECTION.INCOMING)
                        {
                            _callWindow.ActivateCallWindow(SettingsProperty.Instance.CallWinInOpen, SettingsProperty.Instance.CallWinInActivate, SettingsProperty.Instance.CallWinInForeground, e.Direction);
                        }
                        else if (e.Direction == DIRECTION.OUTGOING)
                        {
                            _callWindow.ActivateCallWindow(SettingsProperty.Instance.CallWinOutOpen, SettingsProperty.Instance.CallWinOutActivate, SettingsProperty.Instance.CallWinOutForeground, e.Direction);
                        }

                        _toasterWindow.DelData(_currentCallObject);
                    }
                    else if (e.State == CallSession.CallState.RELEASED)
                    {
                        // Only CTI satellites remove the call on RELEASED; other calls stay in
                        // State.Calls until CallRelease is reached some other way, such as
                        // CallHangup.
                        if ((sender as ISatelite).IsCTI)
                        {
                            CallRelease(_currentCallObject.ID);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// The call is added before the lookups start, so a name result arriving through
        /// Proxy_OnNameFound with this id can find it in State.Calls.
        /// </summary>
        private static void AddToCallCollection(CallObject callObject)
        {
            State.Calls.Add(callObject);
            Proxy.QueryEnterpriseDirectory(callObject.RemoteNumber, callObject.ID);
            callObject.SearchContact(callObject.RemoteNumber);
        }

        /// <summary>
        /// Forwarded on the proxy's thread without queuing, so subscribers must marshal any UI work
        /// themselves.
        /// </summary>
        private static void Proxy_OnVoiceMailReceived(object sender, VoicemailEventArgs e)
        {
            if (OnVoiceMailReceived != null)
            {
                OnVoiceMailReceived.Invoke(sender, e);
            }
        }

        /// <summary>
        /// The DisableMessageCenter check happens before queuing, so disabled messages never reach
        /// the toaster. Toaster failures are logged rather than thrown.
        /// </summary>
        internal static void AddNotificationMessage(AddPopupMessageArgs e)
        {
            if (SettingsProperty.Instance.DisableMessageCenter)
            {
                return;
            }

            Utils.AppQueue(() =>
            {
                try
                {
                    _toasterWindow.AddNotificationMessage(e);
                }
                catch (Exception ex)
                {
                    ex.Log("AddNotificationMessage");
                }
            });
        }

        /// <summary>
        /// Unlike adding, deletion is not gated by DisableMessageCenter.
        /// </summary>
        internal static void DeleteNotificationMessage(DeletePopupMessageArgs e)
        {
            Utils.AppQueue(() =>
            {
                try
                {
                    _toasterWindow.DeleteNotificationMessage(e);
                }
                catch (Exception ex)
                {
                    ex.Log("DeleteNotificationMessage");
                }
            });
        }
    }
}
