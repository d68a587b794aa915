// Stands in for the Lync client SDK (Microsoft.Lync.Model): the client's open conversations.
using System;
using System.Collections.Generic;

namespace Microsoft.Lync.Model.Conversation
{
    public class ConversationManager
    {
        public event EventHandler<ConversationManagerEventArgs> ConversationAdded;

        public IList<Conversation> Conversations { get; } = new List<Conversation>();

        internal Conversation AddConversation(IEnumerable<Contact> participants)
        {
            var conversation = new Conversation(this, participants);
            Conversations.Add(conversation);
            ConversationAdded?.Invoke(this, new ConversationManagerEventArgs(conversation));
            return conversation;
        }

        /// <summary>
        /// Raises no ConversationRemoved event here, unlike the Lync SDK's ConversationManager.
        /// </summary>
        internal bool RemoveConversation(Conversation conversation)
        {
            return Conversations.Remove(conversation);
        }
    }
}
