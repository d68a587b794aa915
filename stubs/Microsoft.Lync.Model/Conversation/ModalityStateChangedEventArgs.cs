// Stands in for the Lync client SDK (Microsoft.Lync.Model): the state a modality moved to.
using System;

namespace Microsoft.Lync.Model.Conversation
{
    public class ModalityStateChangedEventArgs : EventArgs
    {
        internal ModalityStateChangedEventArgs(ModalityState newState)
        {
            NewState = newState;
        }

        public ModalityState NewState { get; }
    }
}
