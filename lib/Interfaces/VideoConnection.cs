/*
 * Three video connection states; UNDEFINED, declared first, is the default value.
 */
namespace Interfaces
{
    public enum VideoConnection
    {
        VIDEO_CONNECTION_UNDEFINED,
        VIDEO_CONNECTION_DISABLED,
        VIDEO_CONNECTION_ESTABLISHED
    }
}
