/*
 * Four direction values; INCOMING, not UNDEFINED, is the default 0 value.
 */
namespace Interfaces
{
    public enum DIRECTION
    {
        INCOMING,
        OUTGOING,
        BIDIRECTIONAL,
        UNDEFINED
    }
}
