// Stands in for the Lync client SDK (Microsoft.Lync.Model): one channel (audio/video or IM) of a conversation.
using System;

namespace Microsoft.Lync.Model.Conversation
{
    public abstract class Modality
    {
        internal Modality(Conversation conversation)
        {
            Conversation = conversation;
        }

        public event EventHandler<ModalityStateChangedEventArgs> ModalityStateChanged;

        public Conversation Conversation { get; }
        public ModalityState State { get; private set; } = ModalityState.Disconnected;

        /// <summary>
        /// Ignores the reason and disconnects at once, where the Lync SDK finishes asynchronously.
        /// </summary>
        public IAsyncResult BeginDisconnect(ModalityDisconnectReason reason, AsyncCallback callback, object state)
        {
            SetState(ModalityState.Disconnected);
            return LyncAsyncResult.Complete(callback, state, null);
        }

        internal void SetState(ModalityState newState)
        {
            if (State == newState)
                return;
            State = newState;
            ModalityStateChanged?.Invoke(this, new ModalityStateChangedEventArgs(newState));
        }
    }
}
