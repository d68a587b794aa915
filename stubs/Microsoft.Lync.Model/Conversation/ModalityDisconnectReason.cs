// Stands in for the Lync client SDK (Microsoft.Lync.Model): why a modality is disconnected (callers pass a number).
namespace Microsoft.Lync.Model.Conversation
{
    public enum ModalityDisconnectReason
    {
    }
}
