// Stands in for the Lync client SDK (Microsoft.Lync.Model): a contact's settings.
namespace Microsoft.Lync.Model
{
    public enum ContactSetting
    {
        TelUri
    }
}
