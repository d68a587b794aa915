// Stands in for the Lync client SDK (Microsoft.Lync.Model): one way to reach a contact (a tel: or sip: URI).
namespace Microsoft.Lync.Model
{
    public class ContactEndpoint
    {
        public ContactEndpoint(ContactEndpointType type, string uri, string displayName)
        {
            Type = type;
            Uri = uri;
            DisplayName = displayName;
        }

        public ContactEndpointType Type { get; }
        public string Uri { get; }
        public string DisplayName { get; }
    }
}
