/*
 * Five platform kinds; Ucatl, declared first, is the default value.
 */
namespace Interfaces
{
    public enum PlatformType
    {
        Ucatl,
        Broadsoft,
        AvayaBreeze,
        OTSP,
        PagerOnly
    }
}
