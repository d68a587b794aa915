// Stands in for the Lync client SDK (Microsoft.Lync.Model): the instant message channel of a conversation.
namespace Microsoft.Lync.Model.Conversation
{
    public class InstantMessageModality : Modality
    {
        internal InstantMessageModality(Conversation conversation) : base(conversation)
        {
        }
    }
}
