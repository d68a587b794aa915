/*
 * Wraps one process-wide Lync client connection behind static members. Start runs a background
 * loop that attaches to the client, hooks its presence and conversation events, and reports audio
 * and video device changes to Satelite.Proxy every two seconds. When the client goes invalid or a
 * pass throws, the loop drops the client so that the next pass reconnects; Dispose only asks the
 * loop to stop. The search, presence and endpoint methods all read the shared _lyncClient field,
 * and they return early or do nothing until the loop has attached to a signed-in client. Search
 * results arrive on SDK callbacks and are raised through OnContactFound or passed to a caller's
 * action.
 */
using Interfaces;
using Welsarex.Lync.CI.Manager;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Extensibility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Welsarex.Lync
{
    public static class LyncComManager
    {
        public delegate void ContactAvailabilityChangedHandler(ContactAvailability availability);
        /// <summary>
        /// Raised by contact_ContactInformationChanged with the user's own availability, only for
        /// changes that do not carry the in-call activity; Start also subscribes a forwarder to
        /// Satelite.Proxy here.
        /// </summary>
        public static event ContactAvailabilityChangedHandler OnContactPresenceChanged;

        public delegate void ExceptionHandler(string methodeName, Exception ex);
        /// <summary>
        /// Raised with the failing method's name after the exception has been logged, by Start,
        /// Dispose and the background loop only.
        /// </summary>
        public static event ExceptionHandler OnException;

        public delegate void ContactFoundHandler(UnifiedCommunicationType contactType, string contactUri, string displayName, string searchId);
        /// <summary>
        /// Raised only by searchAsyncCallBack, only when a contact other than self was found;
        /// displayName is first and last name joined by one space, so a contact with only a first
        /// name "Ann" yields "Ann ".
        /// </summary>
        public static event ContactFoundHandler OnContactFound;

        /// <summary>
        /// One entry built by GetContactEndPoints: Label is the SDK endpoint type name, Number is
        /// the endpoint URI with "tel:" removed.
        /// </summary>
        public class ConvContactEndpoint
        {
            public string Label { get; set; }
            public string Number { get; set; }
        }

        /// <summary>
        /// Result type of GetContactEndPoints; the constructor creates the endpoint list so callers
        /// can iterate it even when the lookup found nothing.
        /// </summary>
        public class ConvContact
        {
            public ConvContact()
            {
                ContactEndpointList = new List<ConvContactEndpoint>();
            }
            public string ContactID { get; set; }
            public string ContactLabel { get; set; }
            public Conversation Conv { get; set; }
            public List<ConvContactEndpoint> ContactEndpointList { get; set; }
        }

        #region fields
        private static Object thisLock = new Object();
        private static LyncClient _lyncClient = null;
        /// <summary>
        /// Created together with each new client in processSearcher and released by CleanUpClient,
        /// so it is null whenever no client is attached.
        /// </summary>
        private static LyncConversationManager lyncConversationManager = null;
        private static Automation _myAutomation = null;
        private static bool _dockable { get; set; }
        private const int THREAD_SLEEP_INTERVAL = 2000;
		/// <summary>
		/// Set by Dispose and tested by the loop only after its sleep, so the loop finishes its
		/// current pass and sleep before it stops.
		/// </summary>
		private static bool _endThreads = false;
        private static bool _isRunningThread = false;
        private static Object _thisLock = new Object();

        /// <summary>
        /// Last availability recorded from a change that did not carry the in-call activity; None
        /// until the first such change. SetPresence reads it so that automatic updates do not
        /// override the user's choice.
        /// </summary>
        private static ContactAvailability _userSetPresence = ContactAvailability.None;
        private static Contact _contactToAdd = null;
        /// <summary>
        /// Start as null rather than empty, so on the first pass with no active device null differs
        /// from string.Empty and an empty name is reported once.
        /// </summary>
        private static string _activeAudioDevice = null;
        private static string _activeVideoDevice = null;
        /// <summary>
        /// Activity id that SetPresence publishes with an automatic Busy;
        /// contact_ContactInformationChanged skips changes carrying it, so they are not taken as
        /// the user's choice.
        /// </summary>
        private const string IN_A_CALL_STATE = "on-the-phone";
        /// <summary>
        /// Reason passed by HangupSkypeCall when it disconnects the audio/video modality.
        /// </summary>
        private const ModalityDisconnectReason HANGUP_DISCONNECT_REASON = (ModalityDisconnectReason)4;
        #endregion fields

        /// <summary>
        /// Reads the recorded value from change events and does not query the client, so it stays
        /// false until the first user-set change arrives.
        /// </summary>
        public static bool DoNotDisturb()
        {
            return (_userSetPresence == ContactAvailability.DoNotDisturb);
        }

        public static string[] GetSkypeCallRemoteUris()
        {
            // Returns an empty array rather than null before the loop has connected and after a
            // cleanup.
            if (lyncConversationManager != null)
                return lyncConversationManager.GetSkypeCallRemoteUris();
            return new string[0];
        }

        #region Search
        /// <summary>
        /// Starte le thread de recherche et de surveillance des évènements
        /// </summary>
        /// <returns></returns>
        public static bool Start()
        {
            try
            {
                // Only the background thread sets this flag, so two quick calls to Start can both
                // pass the check and start two loops.
                if (!_isRunningThread)
                {
                    // Cleared here so that a loop started after Dispose does not stop after its
                    // first pass.
                    _endThreads = false;
                    // Removing before adding keeps exactly one forwarder attached, however often
                    // Start is called.
                    OnContactPresenceChanged -= LyncComManager_OnContactPresenceChanged;
                    OnContactPresenceChanged += LyncComManager_OnContactPresenceChanged;
                    Interfaces.ThreadUtils.StartBackgroundThread(processSearcher, null, true);
                    return true;
                }
            }
            catch (Exception err)
            {
                err.Log("Start");
                if (OnException != null)
                    OnException("Start", err);
            }
            return false;
        }

        static void LyncComManager_OnContactPresenceChanged(ContactAvailability availability)
        {
            // send new availability to sattelite
            Satelite.Proxy.NewLyncAvailability((int)availability);
        }

        /// <summary>
        /// Builds the SIP URI by prefixing the number ("1234" becomes "sip:1234") and disconnects
        /// the first matching conversation; the disconnect is asynchronous with no callback, and
        /// errors are logged and swallowed.
        /// </summary>
        internal static void HangupSkypeCall(string number)
        {
            try
            {
                if (_lyncClient == null)
                    return;
                string sipNumber = "sip:" + number;
                var conv = _lyncClient.ConversationManager.Conversations.FirstOrDefault(c =>HasAvModTo(c, sipNumber));

                if (conv == null)
                    return;
                conv.Modalities[ModalityTypes.AudioVideo].BeginDisconnect(HANGUP_DISCONNECT_REASON, null, null);
            }
            catch (Exception err)
            {
                err.Log("HangupSkypeCall");
                err.Forget();
            }
        }

        /// <summary>
        /// A conversation matches only with exactly two participants, one of whose contact URI
        /// equals sipNumber exactly, and an audio/video modality that is not Disconnected.
        /// </summary>
        private static bool HasAvModTo(Conversation conversation, string sipNumber)
        {
            if (conversation.Participants.Count() != 2)
                return false;
            if (conversation.Participants.FirstOrDefault(p => p.Contact.Uri == sipNumber) == null)
                return false;
            if (conversation.Modalities[ModalityTypes.AudioVideo].State == ModalityState.Disconnected)
                return false;
            return true;
        }

        /// <summary>
        /// Only sets the stop flag; the client, its event handlers and the conversation manager
        /// stay as they are until the loop's own cleanup, if any.
        /// </summary>
        public static bool Dispose()
        {
            try
            {
                _endThreads = true;
                return true;
            }
            catch (Exception err)
            {
                err.Log("Dispose");
                if (OnException != null)
                    OnException("Dispose", err);
            }
            return false;
        }
		
		public static void BeginSearch(string number, string searchId)
        {
            // The number is rewritten by the search dial-plan rules before searching, and searchId
            // rides along as the async state so that searchAsyncCallBack can return it with the
            // result.
            string localNumber = CoreManager.LyncSearchRule.ConvertRules(number, DialPlan.DialPlanManager.Purpose.Search);
            
            // When not signed in the method returns without searching, so OnContactFound is never
            // raised for this searchId.
            if ((_lyncClient == null) || (_lyncClient.ContactManager == null) || (_lyncClient.State != ClientState.SignedIn))
                return;
            _lyncClient.ContactManager.BeginSearch(localNumber, new AsyncCallback(searchAsyncCallBack),searchId);
        }

        /// <summary>
        /// lance une recherche Lync
        /// </summary>
        /// <param name="number"></param>
        public static void BeginSearch(string number,Action<Contact> onResult)
        {
            // Same rule conversion as the other overload, but the result goes to onResult instead
            // of OnContactFound.
            string localNumber = CoreManager.LyncSearchRule.ConvertRules(number, DialPlan.DialPlanManager.Purpose.Search);

            if ((_lyncClient == null) || (_lyncClient.ContactManager == null) || (_lyncClient.State != ClientState.SignedIn))
                return;
            var contactManager = _lyncClient.ContactManager;
            contactManager.BeginSearch(localNumber, (ar) =>
            {
                // findContact may hand back self or a contact of Unknown type when nothing better
                // is in the list; onResult is skipped only on null.
                Contact sContact = findContact(contactManager.EndSearch(ar).Contacts);
                if (sContact != null)
                    onResult(sContact);
            }, null);
        }
#endregion

        /// <summary>
        /// Begin a Lync communication and add the contact.
        /// </summary>
        /// <param name="contactId">Contact identifier</param>
        public static void BeginCreateCommunication(string contactId)
        {
            if ((_lyncClient == null) || (_lyncClient.ContactManager == null) || (_lyncClient.State != ClientState.SignedIn))
                return;
            // The contactId is searched as given, without the dial-plan rules; createAsyncCallBack
            // then opens an instant-message conversation with the match.
            _lyncClient.ContactManager.BeginSearch(contactId, createAsyncCallBack, null);
        }

        /// <summary>
        /// give current contact uri
        /// </summary>
        /// <param name="participant"></param>
        /// <returns></returns>
        public static string GetContactUri(Participant participant)
        {
            return participant.Contact.Uri;
        }

        /// <summary>
        /// Returns the first phone-type endpoint whose type name equals endpointType ignoring case,
        /// with "tel:" removed: "workphone" matches WorkPhone, and "tel:+100" becomes "+100".
        /// Returns an empty string when not signed in, when the URI is unknown or when no endpoint
        /// matches.
        /// </summary>
        public static string GetContactEndPoint(string contactUri, string endpointType)
        {
            if ((_lyncClient == null) || (_lyncClient.ContactManager == null) || (_lyncClient.State != ClientState.SignedIn))
                return string.Empty;

            Contact sContact= _lyncClient.ContactManager.GetContactByUri(contactUri);
            if (sContact != null)
            {
                // Only a List<object> result is walked; any other type leaves ce null and gives an
                // empty string.
                List<object> ce = sContact.GetContactInformation(ContactInformationType.ContactEndpoints) as List<object>;
                if (ce != null)
                {
                    foreach (ContactEndpoint contactEndpoint in ce)
                    {
                        // Email, Invalid and Outlook endpoints are skipped, so those types never
                        // match even when endpointType names them.
                        if ((contactEndpoint.Type != ContactEndpointType.Email) && (contactEndpoint.Type != ContactEndpointType.Invalid) && (contactEndpoint.Type != ContactEndpointType.Outlook))
                        {
                            if (contactEndpoint.Type.ToString().ToLower() == endpointType.ToLower())
                            {
                                return contactEndpoint.Uri.Replace("tel:", "");
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }

        public static ConvContact GetContactEndPoints(string contactUri)
        {

            // Always returns this object: empty when not signed in or the URI is unknown,
            // otherwise with the ID, label when present and every endpoint except Email, Invalid
            // and Outlook.
            var convContact = new ConvContact();
            if ((_lyncClient == null) || (_lyncClient.ContactManager == null) || (_lyncClient.State != ClientState.SignedIn))
                return convContact;
            
            Contact sContact= _lyncClient.ContactManager.GetContactByUri(contactUri);
            if (sContact != null)
            {
                convContact.ContactID = sContact.Uri;
                var displayName = sContact.GetContactInformation(ContactInformationType.DisplayName);
                if (displayName != null)
                {
                    convContact.ContactLabel = displayName.ToString();
                }
                
                List<object> ce = sContact.GetContactInformation(ContactInformationType.ContactEndpoints) as List<object>;
                if (ce != null)
                {
                    foreach (ContactEndpoint contactEndpoint in ce)
                    {
                        if ((contactEndpoint.Type != ContactEndpointType.Email) && (contactEndpoint.Type != ContactEndpointType.Invalid) && (contactEndpoint.Type != ContactEndpointType.Outlook))
                        {
                            var convContactEndpoint = new ConvContactEndpoint();
                            convContactEndpoint.Label = contactEndpoint.Type.ToString();
                            convContactEndpoint.Number = contactEndpoint.Uri.Replace("tel:", "");
                            convContact.ContactEndpointList.Add(convContactEndpoint);
                        }
                    }
                }
            }
            return convContact;
        }

        #region Presence
        /// <summary>
        /// Set current Lync State
        /// </summary>
        /// <param name="newAvailability"></param>
        public static void SetPresence(ContactAvailability newAvailability , bool isExplicit = false)
        {
            // Both failures thrown here are caught below and only logged, so callers get no sign
            // that nothing was published.
            try
             {
                if (_lyncClient == null)
                    throw new Exception("Lync Client Interface not available !");
                if (_lyncClient.State != ClientState.SignedIn)
                    throw new Exception("Lync Client not Signed In !");
                object o = _lyncClient.Self.Contact.GetContactInformation(ContactInformationType.Availability);
                ContactAvailability crtAvailability = ContactAvailability.None;
                // A missing availability is treated as None, so the change check below publishes
                // any other value.
                if (o != null)
                    crtAvailability = (ContactAvailability)o;

                // Automatic updates are rules-bound: they never touch Do Not Disturb, Free only
                // replaces a current Busy, and nothing is applied once the user has chosen a state
                // other than None or Free (a user-set Away blocks an automatic Busy). Explicit
                // calls skip all three checks.
                if (!isExplicit)
                {
                    if (crtAvailability == ContactAvailability.DoNotDisturb)
                        return;
                    if ((newAvailability == ContactAvailability.Free) && (crtAvailability != ContactAvailability.Busy))
                        return;
                    if ((_userSetPresence != ContactAvailability.None) 
                        && (_userSetPresence != ContactAvailability.Free))
                        return;
                }
                // Publishing happens only on a real change, so repeating the current value sends
                // nothing.
                if (newAvailability != crtAvailability)
                {
                    
                    var availInformations = new List<KeyValuePair<PublishableContactInformationType, object>>();
                    // An automatic Busy also publishes the in-call activity, which the change
                    // handler recognises and skips; explicit calls and other states publish
                    // availability alone.
                    if ((newAvailability == ContactAvailability.Busy) && !isExplicit)
                    {
                        availInformations.Add(new KeyValuePair<PublishableContactInformationType, object>(PublishableContactInformationType.ActivityId, IN_A_CALL_STATE));
                        availInformations.Add(new KeyValuePair<PublishableContactInformationType, object>(PublishableContactInformationType.Availability, (int)ContactAvailability.Busy));
                    }
                    else
                    {
                        availInformations.Add(new KeyValuePair<PublishableContactInformationType, object>(PublishableContactInformationType.Availability, newAvailability));
                    }

                    // Publishing is asynchronous. A failure in EndPublishContactInformation is
                    // caught and logged on the callback thread.
                    var self = _lyncClient.Self;
                    self.BeginPublishContactInformation(availInformations
                    , result =>
                    {
                        try
                        {
                            self.EndPublishContactInformation(result);
                        }
                        catch (Exception err)
                        {
                            err.Log("SetPresence");
                        }
                    }, "Update my status");
                }
            }
            catch (Exception err)
            {
                err.Log("SetPresence");
            }
        }

        /// <summary>
        /// gestion presence
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void contact_ContactInformationChanged(object sender, ContactInformationChangedEventArgs e)
        {
            try
            {   
                // A change set of exactly 17 entries is ignored outright.
                if (e.ChangedContactInformation.Count == 17)
                    return;
                if ((_lyncClient == null) || (_lyncClient.State != ClientState.SignedIn))
                    return;
                object o = _lyncClient.Self.Contact.GetContactInformation(ContactInformationType.Availability);
                if (o != null)
                {
                    var activity = _lyncClient.Self.Contact.GetContactInformation(ContactInformationType.Activity);
                    // Changes without an activity, or carrying the in-call activity published by
                    // SetPresence, leave the recorded user presence untouched.
                    if( (activity == null) || (activity.ToString() == IN_A_CALL_STATE) )
                        return;

                    _userSetPresence = (ContactAvailability)o;
                    // The ringer stays muted for as long as the recorded presence is Do Not
                    // Disturb.
                    IsPhone.Phone.AmsipSound.IsMuteRinger = (_userSetPresence == ContactAvailability.DoNotDisturb);

                    if (OnContactPresenceChanged != null)
                        OnContactPresenceChanged( _userSetPresence);
                }
            }
            catch (Exception err)
            {
                err.Log("contact_ContactInformationChanged");
            }
        }
        #endregion Presence


        #region Search functions
        private static void searchAsyncCallBack(IAsyncResult ar)
        {
            // The callback runs on a client SDK thread; an exception here is not caught by this
            // class. The client is read once, as the background loop may clear it meanwhile.
            var lyncClient = _lyncClient;
            if (lyncClient == null)
                return;
            SearchResults results = lyncClient.ContactManager.EndSearch(ar);
            // An empty result raises no event, so listeners never get this searchId back.
            if ((results == null) || (results.Contacts.Count == 0))
                return;

            Contact sContact = findContact(results.Contacts);
            // Self is never reported, even when findContact falls back to it.
            if ((sContact == null) || (sContact == lyncClient.Self.Contact))
                return;

            string searchId = ar.AsyncState as string;

            string firstName = sContact.GetContactInformation(ContactInformationType.FirstName).ToString();
            string lastName = sContact.GetContactInformation(ContactInformationType.LastName).ToString();

            // Fallback order when both names are empty: names read again through a fresh client
            // lookup, then the first endpoint's display name or URI as firstName. An endpoint with
            // no display name and URI "tel:+100" gives the display name "tel:+100 ".
            if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName))
            {
                if (!GetFromContactManager(sContact, ref firstName, ref lastName))
                {
                    firstName = ReturnPhoneNumber(sContact);
                }
            }

            if (OnContactFound != null)
                OnContactFound(sContact.UnifiedCommunicationType, sContact.Uri, firstName + " " + lastName, searchId);
        }

		/// <summary>
		/// Looks the contact up again by URI through a client fetched with GetClient, not the
		/// shared field; returns true only when a first or last name is then non-empty. Any
		/// exception is logged and returns false, leaving the caller's values as they were.
		/// </summary>
		private static bool GetFromContactManager(Contact sourceContact, ref string firstName, ref string lastName)
        {
            const string methodName = "GetFromContactManager";
            try
            {
                var lyncClient = LyncClient.GetClient(false);
                if (lyncClient == null)
                    return false;
                var cm = lyncClient.ContactManager;
                if (cm == null)
                    return false;

                Contact sContact = cm.GetContactByUri(sourceContact.Uri);
                if (sContact == null)
                    return false;
                firstName = sContact.GetContactInformation(ContactInformationType.FirstName).ToString();
                lastName = sContact.GetContactInformation(ContactInformationType.LastName).ToString();

                return (!string.IsNullOrEmpty(firstName) || !string.IsNullOrEmpty(lastName));
            }
            catch (Exception err)
            {
                err.Log(methodName);
                return false;
            }
        }

		/// <summary>
		/// Only the first endpoint is examined, and its display name wins over its URI; the result
		/// is empty when there are no endpoints or both are empty.
		/// </summary>
		private static string ReturnPhoneNumber(Contact sContact)
        {
            var ret = "";
            List<object> ce = sContact.GetContactInformation(ContactInformationType.ContactEndpoints) as List<object>;
            if ((ce != null) && (ce.Count > 0))
            {
                ContactEndpoint contactEndpoint = ce[0] as ContactEndpoint;
                if (contactEndpoint != null)
                {
                    if (!string.IsNullOrEmpty(contactEndpoint.DisplayName))
                        ret = contactEndpoint.DisplayName;
                    else
                        if (!string.IsNullOrEmpty(contactEndpoint.Uri))
                            ret = contactEndpoint.Uri;
                }

            }
            return ret;
        }
        /// <summary>
        /// Picks a contact the same way as the search callback, keeps it in _contactToAdd and
        /// starts an instant-message conversation with it; the start has no callback, so its
        /// outcome is not observed.
        /// </summary>
        private static void createAsyncCallBack(IAsyncResult ar)
        {
            var lyncClient = _lyncClient;
            if (lyncClient == null)
                return;
            SearchResults results = lyncClient.ContactManager.EndSearch(ar);
            if ((results == null) || (results.Contacts.Count == 0))
                return;

            _contactToAdd = findContact(results.Contacts);
            if ((_contactToAdd == null) || (_contactToAdd == lyncClient.Self.Contact))
                return;

            var modalitySettings = new Dictionary<AutomationModalitySettings, object>();
                    // FirstInstantMessage is set to false in the settings for the new
                    // conversation.
                    modalitySettings.Add(AutomationModalitySettings.FirstInstantMessage, false);
                    // _myAutomation is set by the background loop once the client has settled; until
                    // then the client's automation is asked for here.
                    (_myAutomation ?? LyncClient.GetAutomation()).BeginStartConversation(AutomationModalities.InstantMessage, new List<string> 
                                                        { 
                                                            _contactToAdd .Uri                                                        
                                                        },
                                                        modalitySettings, null, null);
        }
        /// <summary>
        /// Returns the first contact that is not self and has a known communication type; when none
        /// qualifies the last contact examined is returned, so [self, unknown X] gives X. An empty
        /// list or a missing client gives null, and an exception returns whatever had been picked
        /// so far.
        /// </summary>
        private static Contact findContact(IList<Contact> contacts)
        {
            Contact retContact = null;

            try
            {
                if (_lyncClient == null)
                    return retContact;

                foreach (Contact c in contacts)
                {
                    retContact = c;
                    if ((c != _lyncClient.Self.Contact) 
                        && (c.UnifiedCommunicationType != UnifiedCommunicationType.Unknown) )
                        break;
                }

            }
            catch (Exception err)
            {
                err.Log("findContact");
            }

            return retContact;
        }
        #endregion Search functions

        #region Private threadSearcher
        private delegate void ModalityChangedDelegate(ModalityState e);
        /// <summary>
        /// Every new conversation is handed to the conversation manager; the sidebar setting is
        /// read again for each conversation.
        /// </summary>
        static void ConversationManager_ConversationAdded(object sender, ConversationManagerEventArgs e)
        {
            lyncConversationManager.ManageConversation(e.Conversation);
            if (SettingsProperty.Instance.ShowQuickCallSidebar)
                openQuickCallSidebar(e.Conversation);
        }

        /// <summary>
        /// Kept apart from the handler, so the window type is only loaded when the sidebar is on.
        /// </summary>
        private static void openQuickCallSidebar(Conversation conversation)
        {
            Welsarex.Lync.CI.Manager.Windows.QuickCallSidebar.Open(conversation);
        }

        /// <summary>
        /// Per pass: connect when no client is held, otherwise poll the devices; then drop the
        /// client if it is Invalid, and sleep two seconds. Because the stop flag is tested only
        /// after the sleep, at least one pass always runs.
        /// </summary>
        private static void processSearcher()
        {
            // Runs once per loop start, before the flag is set that Start checks.
            ClearSkypeErrorSound();
            _isRunningThread = true;
            do
            {
                try
                {   
                    if (_lyncClient == null)
                    {
                        _lyncClient = LyncClient.GetClient(false);
                        // The conversation manager is bound to this client before the five-second
                        // pause, so conversations added later are handed to it.
                        lyncConversationManager = new LyncConversationManager(_lyncClient);
                        
                        System.Threading.Thread.Sleep(5000);
                        System.Diagnostics.Trace.WriteLine("Prilefen\tInfo\tRegister for Lync CLient");
                        // Handlers are attached after each cleanup, first removed so that a client
                        // object returned again is not attached twice.
                        _lyncClient.Self.Contact.ContactInformationChanged -= contact_ContactInformationChanged;
                        _lyncClient.Self.Contact.ContactInformationChanged += contact_ContactInformationChanged;
                        _lyncClient.ConversationManager.ConversationAdded -= ConversationManager_ConversationAdded;
                        _lyncClient.ConversationManager.ConversationAdded += ConversationManager_ConversationAdded;
                        _myAutomation = LyncClient.GetAutomation();
                        System.Diagnostics.Trace.WriteLine("Lync available");
                    }
                    else
                    {
                        // Device names are polled only on passes after the connect pass; a change
                        // is reported once, and a vanished device is reported once as an empty
                        // name.
                        if (_lyncClient.DeviceManager.ActiveAudioDevice != null)
                        {
                            if (_lyncClient.DeviceManager.ActiveAudioDevice.Name != _activeAudioDevice)
                            {
                                _activeAudioDevice = _lyncClient.DeviceManager.ActiveAudioDevice.Name;
                                Welsarex.Satelite.Proxy.LyncAudioDeviceChanged(_activeAudioDevice);
                                System.Diagnostics.Trace.WriteLine("Lync Audio Device changed: "+_activeAudioDevice);
                            }
                        }
                        else if (_activeAudioDevice != string.Empty)
                        {
                            _activeAudioDevice = string.Empty;
                            Welsarex.Satelite.Proxy.LyncAudioDeviceChanged(_activeAudioDevice);
                            System.Diagnostics.Trace.WriteLine("Lync Audio Device changed: " + _activeAudioDevice);
                        }

                        if (_lyncClient.DeviceManager.ActiveVideoDevice != null)
                        {
                            if (_lyncClient.DeviceManager.ActiveVideoDevice.Name != _activeVideoDevice)
                            {
                                _activeVideoDevice = _lyncClient.DeviceManager.ActiveVideoDevice.Name;
                                Welsarex.Satelite.Proxy.LyncVideoDeviceChanged(_activeVideoDevice);
                                System.Diagnostics.Trace.WriteLine("Lync Video Device changed: " + _activeVideoDevice);
                            }
                        }
                        else if (_activeVideoDevice != string.Empty)
                        {
                            _activeVideoDevice = string.Empty;
                            Welsarex.Satelite.Proxy.LyncVideoDeviceChanged(_activeVideoDevice);
                            System.Diagnostics.Trace.WriteLine("Lync Video Device changed: " + _activeVideoDevice);
                        }
                    }

                    // Checked on both branches, so a client that is already Invalid right after
                    // connecting is dropped in the same pass, and the next pass reconnects.
                    if (_lyncClient.State == ClientState.Invalid)
                    {
                        CleanUpClient();
                        System.Diagnostics.Trace.WriteLine("Prilefen\tInfo\tRegister Lync not available !");
                    }
                }
                catch (Exception err)
                {
                    err.Log("processSearcher");
                    // Any failure during a pass drops the client so that the next pass starts a
                    // fresh connection.
                    CleanUpClient();
                    if (OnException != null)
                        OnException("processSearcher", err);
                }
                System.Threading.Thread.Sleep(THREAD_SLEEP_INTERVAL);
            } while (!_endThreads);
            _isRunningThread = false;
        }

        private static void CleanUpClient()
        {
            // Clearing the field makes the next pass reconnect, and it makes the search and
            // presence methods return early until that happens.
            _lyncClient = null;
            if (lyncConversationManager != null)
            {
                lyncConversationManager.CleanUp();
                lyncConversationManager = null;
            }
        }

        /// <summary>
        /// Saves the current non-empty default value of this sound-event key under "settingBackup",
        /// then blanks the default value. After the first run the value is already empty, so later
        /// runs keep the earlier backup. A missing key makes OpenSubKey return null, and the
        /// resulting exception is only logged.
        /// </summary>
        private static void ClearSkypeErrorSound()
        {
            try
            {
                using (var myKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("AppEvents\\Schemes\\Apps\\Communicator\\LYNC_fastbusy\\.Current", true))
                {
                    var settingvalue = myKey.GetValue("", "");
                    if ((settingvalue is string) && !string.IsNullOrEmpty(settingvalue.ToString()))
                    {
                        myKey.SetValue("settingBackup", settingvalue, Microsoft.Win32.RegistryValueKind.String);
                    }

                    myKey.SetValue("", "", Microsoft.Win32.RegistryValueKind.String);
                }
            }
            catch (Exception err)
            {
                err.Log("ClearSkypeErrorSound");
            }
        }

        /// <summary>
        /// Reads the TelephonyMode policy value, using the Wow6432Node path on 64-bit systems;
        /// returns true only when it is "5", and false for "0", any other value, a missing value or
        /// a missing key.
        /// </summary>
        private static bool isTelephonyModeRight()
        {
            Microsoft.Win32.RegistryKey myKey = null;
            if (Environment.Is64BitOperatingSystem)
            {
                myKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Policies\\Microsoft\\Office\\15.0\\Lync", false);
            }
            else
            {
                myKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Policies\\Microsoft\\Office\\15.0\\Lync", false);
            }
            if (myKey == null)
                return false;
            var settingvalue = myKey.GetValue("TelephonyMode");
            if ((settingvalue != null) && (settingvalue.ToString() == "0"))
                return false;
            if ((settingvalue != null) && (settingvalue.ToString() == "5"))
                return true;

            return false;
        }
        #endregion Private threadSearcher
    }
}
