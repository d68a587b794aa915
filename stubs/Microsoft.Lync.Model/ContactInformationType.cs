// Stands in for the Lync client SDK (Microsoft.Lync.Model): the kinds of information a contact holds.
namespace Microsoft.Lync.Model
{
    public enum ContactInformationType
    {
        DisplayName,
        FirstName,
        LastName,
        Availability,
        Activity,
        ContactEndpoints
    }
}
