// Stands in for the Lync client SDK (Microsoft.Lync.Model): starts conversations as the Lync window would.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Lync.Model.Conversation;

namespace Microsoft.Lync.Model.Extensibility
{
    public class Automation
    {
        /// <summary>
        /// The user and the given URIs (directory contacts, or new contacts for unknown URIs) join a
        /// new conversation whose requested modality is then connecting. Settings send no message.
        /// </summary>
        public IAsyncResult BeginStartConversation(AutomationModalities modalities, IEnumerable<string> participantUris, IEnumerable<KeyValuePair<AutomationModalitySettings, object>> settings, AsyncCallback callback, object state)
        {
            var client = LyncClient.GetClient();
            var contacts = participantUris.Select(uri => client.ContactManager.GetContactByUri(uri) ?? new Contact(uri, uri, "", "", ContactAvailability.None, new ContactEndpoint[0]));
            var conversation = client.ConversationManager.AddConversation(new[] { client.Self.Contact }.Concat(contacts));
            conversation.Modalities[modalities == AutomationModalities.Audio ? ModalityTypes.AudioVideo : ModalityTypes.InstantMessage].SetState(ModalityState.Connecting);
            return LyncAsyncResult.Complete(callback, state, null);
        }

        public void EndStartConversation(IAsyncResult result)
        {
        }
    }
}
