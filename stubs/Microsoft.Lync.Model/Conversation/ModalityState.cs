// Stands in for the Lync client SDK (Microsoft.Lync.Model): the state of a modality.
namespace Microsoft.Lync.Model.Conversation
{
    public enum ModalityState
    {
        Disconnected,
        Connecting
    }
}
