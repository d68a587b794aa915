// Stands in for the Lync client SDK (Microsoft.Lync.Model): the state of a conversation.
namespace Microsoft.Lync.Model.Conversation
{
    public enum ConversationState
    {
        Terminated
    }
}
