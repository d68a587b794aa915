// Stands in for the Lync client SDK (Microsoft.Lync.Model): the client's sign-in state.
namespace Microsoft.Lync.Model
{
    public enum ClientState
    {
        Invalid,
        SignedIn
    }
}
