// Stands in for the Lync client SDK (Microsoft.Lync.Model): the kinds of modality.
namespace Microsoft.Lync.Model.Conversation
{
    public enum ModalityTypes
    {
        AudioVideo,
        InstantMessage
    }
}
