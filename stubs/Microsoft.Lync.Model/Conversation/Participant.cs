// Stands in for the Lync client SDK (Microsoft.Lync.Model): a contact taking part in a conversation.
namespace Microsoft.Lync.Model.Conversation
{
    public class Participant
    {
        internal Participant(Contact contact)
        {
            Contact = contact;
        }

        public Contact Contact { get; }
    }
}
