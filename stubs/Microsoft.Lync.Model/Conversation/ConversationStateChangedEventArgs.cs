// Stands in for the Lync client SDK (Microsoft.Lync.Model): the state a conversation moved to.
using System;

namespace Microsoft.Lync.Model.Conversation
{
    public class ConversationStateChangedEventArgs : EventArgs
    {
        internal ConversationStateChangedEventArgs(ConversationState newState)
        {
            NewState = newState;
        }

        public ConversationState NewState { get; }
    }
}
