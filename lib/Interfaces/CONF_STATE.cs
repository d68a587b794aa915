/*
 * Three states, ALONE, CONF and CONFHELD, numbered 0 to 2 in declaration order.
 */
namespace Interfaces
{
    public enum CONF_STATE
    {
        ALONE,
        CONF,
        CONFHELD
    }
}
