// Stands in for the Lync client SDK (Microsoft.Lync.Model): the keys of a conversation's properties (callers pass a number).
namespace Microsoft.Lync.Model.Conversation
{
    public enum ConversationProperty
    {
    }
}
