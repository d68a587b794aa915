// Stands in for the Lync client SDK (Microsoft.Lync.Model): the conversation added.
using System;

namespace Microsoft.Lync.Model.Conversation
{
    public class ConversationManagerEventArgs : EventArgs
    {
        internal ConversationManagerEventArgs(Conversation conversation)
        {
            Conversation = conversation;
        }

        public Conversation Conversation { get; }
    }
}
