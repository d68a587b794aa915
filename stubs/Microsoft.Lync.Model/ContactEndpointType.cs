// Stands in for the Lync client SDK (Microsoft.Lync.Model): the kind of a contact's endpoint.
namespace Microsoft.Lync.Model
{
    public enum ContactEndpointType
    {
        Invalid,
        WorkPhone,
        MobilePhone,
        HomePhone,
        OtherPhone,
        Lync,
        Email,
        Outlook
    }
}
