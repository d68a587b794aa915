// Stands in for the Lync client SDK (Microsoft.Lync.Model): what the user can publish about himself.
namespace Microsoft.Lync.Model
{
    public enum PublishableContactInformationType
    {
        Availability,
        ActivityId
    }
}
