// Stands in for the Lync client SDK (Microsoft.Lync.Model): the audio/video channel of a conversation.
namespace Microsoft.Lync.Model.Conversation.AudioVideo
{
    public class AVModality : Modality
    {
        internal AVModality(Conversation conversation) : base(conversation)
        {
        }
    }
}
