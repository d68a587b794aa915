// Stands in for the Lync client SDK (Microsoft.Lync.Model): options of a started conversation.
namespace Microsoft.Lync.Model.Extensibility
{
    public enum AutomationModalitySettings
    {
        FirstInstantMessage,
        SendFirstInstantMessageImmediately
    }
}
