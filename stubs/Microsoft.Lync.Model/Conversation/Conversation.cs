// Stands in for the Lync client SDK (Microsoft.Lync.Model): a conversation with its participants and modalities.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Lync.Model.Conversation.AudioVideo;

namespace Microsoft.Lync.Model.Conversation
{
    public class Conversation
    {
        private readonly ConversationManager _manager;

        internal Conversation(ConversationManager manager, IEnumerable<Contact> participants)
        {
            _manager = manager;
            Participants = participants.Select(c => new Participant(c)).ToList();
            // Only audio/video and IM modalities exist in this stub; Lync SDK conversations also
            // offer content and application sharing.
            Modalities = new Dictionary<ModalityTypes, Modality>
            {
                { ModalityTypes.AudioVideo, new AVModality(this) },
                { ModalityTypes.InstantMessage, new InstantMessageModality(this) }
            };
        }

        public event EventHandler<ConversationStateChangedEventArgs> StateChanged;

        public IList<Participant> Participants { get; }
        public IDictionary<ModalityTypes, Modality> Modalities { get; }
        public IDictionary<ConversationProperty, object> Properties { get; } = new Dictionary<ConversationProperty, object>();

        /// <summary>
        /// Disconnects every modality, then removes the conversation from the client.
        /// </summary>
        public void End()
        {
            foreach (var modality in Modalities.Values)
                modality.SetState(ModalityState.Disconnected);
            if (_manager.RemoveConversation(this))
                StateChanged?.Invoke(this, new ConversationStateChangedEventArgs(ConversationState.Terminated));
        }
    }
}
