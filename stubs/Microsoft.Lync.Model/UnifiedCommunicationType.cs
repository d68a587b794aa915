// Stands in for the Lync client SDK (Microsoft.Lync.Model): whether a contact is enabled for Lync.
namespace Microsoft.Lync.Model
{
    public enum UnifiedCommunicationType
    {
        Unknown,
        Enabled,
        NotEnabled
    }
}
