/*
 * Tracks Lync conversations and records, for each one, whether IM and voice are active and which
 * participant URIs take part. ManageConversation subscribes to a conversation's state events and
 * to its AV and IM modality events, and stores an entry for it. The handlers update that entry
 * under lockObject and then raise the static ConversationsChanged outside the lock. An outgoing AV
 * call to a contact with a tel: URI is passed to CallManager.CallInitiate instead, and the Lync
 * conversation is ended and reopened as IM only. GetSkypeCallRemoteUris reports the other party of
 * each tracked two-participant voice call.
 */
namespace Welsarex.Lync.CI.Manager
{
    using Interfaces;
    using Microsoft.Lync.Model.Conversation;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;

    public class LyncConversationManager
    {
        /// <summary>
        /// The event is static, so subscribers hear changes from every instance. It is raised after
        /// each change, outside the lock.
        /// </summary>
        public static event EventHandler<EventArgs> ConversationsChanged;

        /// <summary>
        /// Mutable per-conversation flags, changed in place by the modality handlers while
        /// lockObject is held.
        /// </summary>
        private class ConversationExtendedState
        {
            public bool HasIm { get; set; }
            public bool HasVoice { get; set; }
            public string[] RemoteUris { get; set; }
        }

        // We handle AV and IM modalities.
        private static ModalityTypes[] modalityTypes = { ModalityTypes.AudioVideo, ModalityTypes.InstantMessage };

        public LyncConversationManager(Microsoft.Lync.Model.LyncClient client)
        {
            this.client = client;
        }

        public void CleanUp()
        {
            lock (this.lockObject)
            {
                // Each conversation is unsubscribed before the dictionary is cleared.
                foreach (Conversation c in conversations.Keys)
                    this.UnManageConversation(c);
                this.conversations.Clear();
            }
            ConversationsChanged?.Invoke(this, EventArgs.Empty);
        }

        private Microsoft.Lync.Model.LyncClient client;
        private ConcurrentDictionary< Conversation, ConversationExtendedState> conversations = new ConcurrentDictionary<Conversation, ConversationExtendedState>();
        private object lockObject = new object();

        public void ManageConversation(Conversation conv)
        {
            lock (this.lockObject)
            {
                // Calling this twice for one conversation adds the handlers twice, while the
                // dictionary entry is simply replaced.
                conv.StateChanged += Conv_StateChanged;

                foreach (ModalityTypes mt in modalityTypes)
                {
                    Modality mod = conv.Modalities[mt];
                    if (mod != null)
                        mod.ModalityStateChanged += LyncConversationManager_ModalityStateChanged;
                }

                // A missing AV modality counts as Disconnected. A new entry therefore starts as IM
                // only or as voice only, never both.
                var voiceState = (conv.Modalities[ModalityTypes.AudioVideo] as Microsoft.Lync.Model.Conversation.AudioVideo.AVModality)?.State ?? ModalityState.Disconnected;
                this.conversations[conv] = new ConversationExtendedState
                {
                    HasIm = (voiceState == ModalityState.Disconnected),
                    HasVoice = (voiceState != ModalityState.Disconnected),
                    RemoteUris = conv.Participants.Select(p => p.Contact.Uri).ToArray()
                };
            }

            ConversationsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UnManageConversation(Conversation conv)
        {
            conv.StateChanged -= Conv_StateChanged;

            foreach (ModalityTypes mt in modalityTypes)
            {
                Modality mod = conv.Modalities[mt];
                if (mod != null)
                    mod.ModalityStateChanged -= LyncConversationManager_ModalityStateChanged;
            }
        }

        private void Conv_StateChanged(object sender, ConversationStateChangedEventArgs e)
        {
            lock (this.lockObject)
            {
                // On termination only the event handlers are removed; the dictionary entry stays
                // with its last flags.
                if (sender is Conversation && e.NewState == ConversationState.Terminated)
                    UnManageConversation((Conversation)sender);
            }
            ConversationsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void LyncConversationManager_ModalityStateChanged(object sender, ModalityStateChangedEventArgs e)
        {
            lock (this.lockObject)
            {
                // Dispatches on the modality type that raised the event.
                if (sender is InstantMessageModality)
                    HandleImModalityStateChanged((InstantMessageModality)sender, e);
                else if (sender is Microsoft.Lync.Model.Conversation.AudioVideo.AVModality)
                    HandleAVModalityStateChanged((Microsoft.Lync.Model.Conversation.AudioVideo.AVModality)sender, e);
            }
            ConversationsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void HandleAVModalityStateChanged(Microsoft.Lync.Model.Conversation.AudioVideo.AVModality avMod, ModalityStateChangedEventArgs e)
        {
            // Call is going to starts
            if (e.NewState == ModalityState.Connecting && this.conversations.ContainsKey(avMod.Conversation))
            {
                bool callManaged = false;
                // Add support for custom calls
                if(avMod.Conversation.Properties.ContainsKey((ConversationProperty)1074266133)) {
                    callManaged = true;
                }

                if (!callManaged) {
                    // Handle call via manager
                    if(this.CheckCall(avMod.Conversation)) {
                        // CheckCall has already started the external call, so TakeOverCall ends
                        // this conversation and the voice flags are not set.
                        this.TakeOverCall(avMod);
                        return;
                    }
                }

                var extState = this.conversations[avMod.Conversation];
                extState.HasVoice = true;
                // The participant list is refreshed when the call connects.
                extState.RemoteUris = avMod.Conversation.Participants.Select(p => p.Contact.Uri).ToArray();
            }

            if (e.NewState == ModalityState.Disconnected)
            {
                if (this.conversations.ContainsKey(avMod.Conversation))
                {
                    var extState = this.conversations[avMod.Conversation];
                    extState.HasVoice = false;
                    // An empty list also keeps the entry out of GetSkypeCallRemoteUris, which
                    // requires exactly two URIs.
                    extState.RemoteUris = new string[] { };
                }
            }
        }

        // Workaround for Lync 2013 SP1 Bug : the automation API does NOT return
        // the conversation of an already existing call so we must end this conversation
        // et start a new one with only IM, the AV part must be started on the client side+
        private void TakeOverCall(Microsoft.Lync.Model.Conversation.AudioVideo.AVModality avMod)
        {
            var conversation = avMod.Conversation;
            // Remote URIs are captured before End because the conversation is being torn down.
            var contacts = conversation.Participants.Select(p => p.Contact.Uri).Where(uri => uri != client.Self.Contact.Uri).ToList();
            conversation.End();
            Task.Run(async () =>
            {
                // Waits one second after ending, then reopens only if the conversation is still
                // tracked, had IM, and had exactly one remote contact.
                await Task.Delay(1000).ConfigureAwait(false);
                if (this.conversations.ContainsKey(conversation) &&
                     this.conversations[conversation].HasIm &&
                     contacts.Count() == 1)
                {
                    // The new IM conversation is opened without sending a first message, and no
                    // completion callback is given.
                    var options = new Dictionary<Microsoft.Lync.Model.Extensibility.AutomationModalitySettings, object>{
                        {Microsoft.Lync.Model.Extensibility.AutomationModalitySettings.SendFirstInstantMessageImmediately,false}
                    };
                    Microsoft.Lync.Model.LyncClient.GetAutomation().BeginStartConversation(
                        Microsoft.Lync.Model.Extensibility.AutomationModalities.InstantMessage,
                        contacts,
                        options,
                        null,
                        null);
                }
            });
        }

        private void HandleImModalityStateChanged(InstantMessageModality imMod, ModalityStateChangedEventArgs e)
        {
            // Any state other than Disconnected sets HasIm; nothing here clears it again.
            if (e.NewState != ModalityState.Disconnected && this.conversations.ContainsKey(imMod.Conversation))
            {
                this.conversations[imMod.Conversation].HasIm = true;
            }
        }

        private bool CheckCall(Conversation conv)
        {
            // The first remote participant whose tel setting starts with "tel:" wins. For example,
            // "TEL:+100" becomes "+100" after lowercasing and removing the prefix.
            foreach (var participant in conv.Participants) // should contain only 1 entry
            {
                if (participant.Contact.Uri != client.Self.Contact.Uri)
                {
                    if (participant.Contact.Settings.ContainsKey(Microsoft.Lync.Model.ContactSetting.TelUri))
                    {
                        Microsoft.Lync.Model.ContactEndpoint ce = (Microsoft.Lync.Model.ContactEndpoint)participant.Contact.Settings[Microsoft.Lync.Model.ContactSetting.TelUri];
                        if(ce.Uri.ToLower().StartsWith("tel:")) {
                            string phoneNumber = ce.Uri.ToLower().Replace("tel:", "");

                            CallManager.CallInitiate(phoneNumber);
                            Trace.WriteLine("Lync find called number: " + phoneNumber);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        // Return as many remote URIs that there are calls between us and someone else
        internal string[] GetSkypeCallRemoteUris()
        {
            try
            {
                lock (this.lockObject)
                {
                    string selfUri = Microsoft.Lync.Model.LyncClient.GetClient(false).Self.Contact.Uri;
                    // Keeps voice calls with exactly two URIs and returns the one that is not the
                    // local user. For example, {self, "sip:b"} yields "sip:b".
                    return this.conversations.Values.Where(c => c.HasVoice == true && c.RemoteUris.Count() == 2)
                        .Select(c => c.RemoteUris[0] == selfUri ? c.RemoteUris[1] : c.RemoteUris[0]).ToArray();
                }
            }
            catch
            {
                // Any failure, such as the client being unavailable, yields an empty list.
                return new string[] { };
            }
        }
    }
}
