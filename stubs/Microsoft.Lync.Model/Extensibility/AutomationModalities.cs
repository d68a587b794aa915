// Stands in for the Lync client SDK (Microsoft.Lync.Model): the modality a conversation is started with.
namespace Microsoft.Lync.Model.Extensibility
{
    public enum AutomationModalities
    {
        InstantMessage = 1,
        Audio = 2
    }
}
