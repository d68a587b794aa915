/*
 * Three states numbered 0 to 2; UNREGISTERED is the default value.
 */
namespace Interfaces
{
    public enum CONN_STATE
    {
        UNREGISTERED,
        REGISTERED,
        ERROR
    }
}
